/*
 * Hosts the main user control, gives it a reference back to this window, and forwards load and
 * save menu clicks to it; EnableSaveGameMenuItem lets callers toggle saving.
 */
using System.Windows;

namespace SpaceTraveller
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named XAML elements.
            mainUserControl.owner = this;
        }

        public void EnableSaveGameMenuItem(bool enable)
        {
            saveGameMenuItem.IsEnabled = enable;
        }

        private void loadGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl.LoadGame();
        }

        private void saveGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl.verb_save();
        }
    }
}
