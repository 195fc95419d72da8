using System.Windows;

namespace SpaceTraveller
{
    public partial class App : Application
    {
    }
}
