/*
 * Runs a text adventure inside a WPF control: pressing Enter in textBox1 sends the typed line
 * through input_command, which turns it into a verb index and a NounType, and do_command passes
 * these to a verb handler. Every handler changes the shared game state: the room table p, the
 * object table ob (each object's room field says where it lies), the current place cp and the two
 * wearing flags. After each command, show_room rebuilds the room text and applies the air check,
 * the action log is trimmed, and InvalidateVisual causes OnRender to paint both text buffers.
 * Hiding the text box marks the game as over, which stops input, the prompt and saving until a
 * successful load. Save and load write and read plain text lines in one fixed order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32; 



namespace SpaceTraveller
{
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Window that hosts this control; it is told when the save menu item should be enabled,
        /// and every use checks it for null first.
        /// </summary>
        public MainWindow owner;

        /// <summary>
        /// InitializeComponent must run first because show_room and the focus call rely on the
        /// XAML-built textBox1.
        /// </summary>
        public MainUserControl()
        {
            InitializeComponent();
            initialize_game();
            show_room();
            // The log starts empty; show_room above only writes to it in rooms 3 to 16 without the
            // suit, and the start room 1 is not one of them.
            szActionDescription = "";

            textBox1.Focus();
        }

        /// <summary>
        /// Room text is painted in a band at the top; the action log is a growing transcript
        /// painted just above the input box.
        /// </summary>
        string szRoomDescription;
        string szActionDescription;

        /// <summary>
        /// The control paints its own text instead of using child elements, so each change to the
        /// buffers needs an InvalidateVisual to appear.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DrawContents(drawingContext);
        }

        /// <summary>
        /// Drops whole leading lines until the log is at most 2048 characters. For example, 2100
        /// characters whose first line is 60 characters long lose 61 characters, leaving 2039, and
        /// the loop stops. If no newline is left, the over-long text is kept as it is.
        /// </summary>
        private void trim_action_text()
        {
            while(szActionDescription.Length > 2048)
            {
                int i = szActionDescription.IndexOf('\n');
                if (i == -1)
                    return;
                szActionDescription = szActionDescription.Substring(i + 1);
            }
        }

        #region trivial game behavior

        /// <summary>
        /// A location; each exit entry holds the index in p of the room it leads to, and 0 means
        /// there is no exit.
        /// </summary>
        private struct place
        {
            public string name;
            public int[] exit;            // 0=n, 1=s, 2=e, 3=w

            /// <summary>
            /// The parameter order north, south, east, west fills exit indices 0 to 3, which
            /// matches the direction names in show_room and the offsets that do_command passes to
            /// move_dir.
            /// </summary>
            public place(string theName, int north, int south, int east, int west)
            {
                exit = new int[4];
                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
            }
        }

        /// <summary>
        /// An item, whose location is held in room: 0 keeps it hidden until some action puts it
        /// into play, and 18 means the player carries it.
        /// </summary>
        private struct adventure_object
        {
            public string name;	// name of object
            public int room;			// 0 = non-existant, room if here, 18 if carried

            public adventure_object(string theName, int startingRoom)
            {
                name = theName;
                room = startingRoom;
            }
        }

        /// <summary>
        /// Entry 0 of both tables is a blank placeholder, so the index 0 can stand for "no room" or
        /// "no object".
        /// </summary>
        private place[] p;
        private adventure_object[] ob;
        private int cp;						// the current place of the player
        private bool wearingHat;
        private bool wearingSuit;
        /// <summary>
        /// Raw words from the last command line; handlers echo them back in their messages.
        /// </summary>
        private string verb_str;
        private string noun_str;

        /// <summary>
        /// Member values must equal the positions in noun_string in input_command, because parsing
        /// walks the enum and indexes the table with it. BUTT through EART are adjacent, which
        /// verb_press and verb_take rely on for range tests, and last only marks the end of the
        /// search.
        /// </summary>
        private enum NounType
        {
            none,
            TRAN,     // 1
            BUTT,    // 2
            Q,    // 3
            X,    // 4
            EART,    // 5
            SPAC,    // 6
            SUIT,    // 7
            HAT,    // 8
            SHOV,    // 9
            IRON,    // 10
            BOX,    // 11
            DIAM,    // 12
            RING,    // 13
            SILV,    // 14
            COIN,    // 15
            GOLD,    // 16
            BAFO,    // 17
            DEAD,    // 18
            BODY,    // 19
            PLAT,    // 20
            SWOR,    // 21
            KEY,    // 22
            DOOR,    // 23
            RUG,    // 24
            CARP,    // 25
            TREA,    // 26
            CHES,    // 27
            GRAV,    // 28
            HOLE,    // 29
            last
        };

        /// <summary>
        /// Room 17 is the inside of the transport; its east exit (exit[2]) always leads to the
        /// planet where the transport is parked, and verb_press rewrites it.
        /// </summary>
        private void initialize_game()
        {
            p = new place[] {
			new place("",                        0,  0,  0,  0),
			new place("You are on Planet X",     0,  2,  0,  0),
			new place("You are in the score room",      1,  0,  0,  0),
			new place("You are on Planet Q",    6,  7,  5, 6),
			new place("You are on Planet Earth",  0, 11, 12, 10),
			new place("You are on Planet Q",     7,  8,  8, 3),
			new place("You are on Planet Q",   3,  7,  3, 8),
			new place("You are on Planet Q",    3,  8,  5, 6),
			new place("You are on Planet Q",     5,  6,  5, 7),
			new place("You are in an open grave",       0,  0,  0, 5),
			new place("You are in a grassy field",    0, 11,  4, 0),
			new place("You are in a deserted hat store",  4,  0,  0, 10),
			new place("You are in an empty field",       0,  0,  0, 4),
			new place("You are in an underground labyrinth",   12, 16, 14,  0),
			new place("You are in a very unused room",  0,  0,  0, 13),
			new place("You are in the *treasury* room",   0,  0,  0, 16),
			new place("You are in the room of the sacred door",   13,  0,  0,  0),
			new place("You are in a large cylindrical transport", 0, 0, 1, 0),
		};

            // Objects placed in room 0 are hidden; digging, shaking, taking the rug, dropping the
            // body and opening the box bring them into play.
            ob = new adventure_object[] {
			new adventure_object("", 0),
			new adventure_object("Large cylindrical transport", 1),
			new adventure_object("Panel of three buttons", 17),
			new adventure_object("Airtight space suit", 17),
			new adventure_object("Small hat", 11),
			new adventure_object("Six-foot shovel", 0),
			new adventure_object("Iron box", 0),
			new adventure_object("* Diamond ring *", 0),
			new adventure_object("* Silver coin *", 9),
			new adventure_object("* Golden bafoon *", 0),
			new adventure_object("Dead body", 0),
			new adventure_object("* Platinum sword *", 0),
			new adventure_object("Large key", 0),
			new adventure_object("Closed door", 16),
			new adventure_object("Open door", 0),
			new adventure_object("Dusty rug", 14),
			new adventure_object("* Treasure chest *", 15),
			new adventure_object("Open grave", 0),
			new adventure_object("Hole in the ground", 0),
		};

            // The player starts on Planet X with neither the hat nor the suit worn.
            cp = 1;
            wearingHat = false;
            wearingSuit = false;
        }

        /// <summary>
        /// Builds szRoomDescription from the room name, the objects whose room equals cp and the
        /// non-zero exits, then kills the player in rooms 3 to 16 when the suit is not worn.
        /// Carried objects have room 18, which is no index in p, so they are not listed here.
        /// </summary>
        private void show_room()
        {
            string[] direction = new[] { "North", "South", "East", "West" };

            szRoomDescription = p[cp].name + ".";
            bool bVisibleItemsFound = false;
            int nLineExtent = 0;
            // Starts at 1 to skip the blank placeholder object.
            for (int k = 1; k < ob.Length; k++)
            {
                if (ob[k].room == cp)
                {
                    if (!bVisibleItemsFound)
                    {
                        szRoomDescription += "  Visible items:\n\n";
                        bVisibleItemsFound = true;
                    }
                    // Wraps before a name would pass column 77; nLineExtent counts each name plus
                    // the three characters of ".  ". For example, at extent 70 the 15-character
                    // "Six-foot shovel" gives 85, so a newline comes first.
                    if (ob[k].name.Length + nLineExtent > 77)
                    {
                        szRoomDescription = szRoomDescription + "\n";
                        nLineExtent = 0;
                    }
                    szRoomDescription = szRoomDescription + ob[k].name + ".  ";
                    nLineExtent += ob[k].name.Length + 3;
                }
            }

            // The flag is reused so that the exits header is written only once, before the first
            // exit.
            bVisibleItemsFound = false;
            for (int j = 0; j <= 3; j++)
                if (p[cp].exit[j] != 0)
                {
                    if (!bVisibleItemsFound)
                    {
                        szRoomDescription += "\n\nObvious exits:";
                        bVisibleItemsFound = true;
                    }
                    szRoomDescription = szRoomDescription + " " + direction[j];
                }
            // Rooms 1, 2 and 17 (Planet X, the score room and the transport) have air; every room
            // from 3 to 16 needs the suit.
            if (cp > 2 && cp < 17) 
                if (!wearingSuit)
                {
                    szActionDescription = szActionDescription + "\nThe air is unbreatheable!  You're dead!\n";
                    show_score();
                    adventure_over();
                }
        }

        /// <summary>
        /// Draws the log first, bottom-aligned 5 pixels above the text box, so older lines climb
        /// upward. The white band for the room text is drawn afterwards and covers any log lines
        /// that reach the top. The band and the rule are a fixed 2000 pixels wide.
        /// </summary>
        private void DrawContents(DrawingContext dc)
        {
            Point ptTextBoxInMyCoordinates = textBox1.TranslatePoint(new Point(0, 0), this);
            FormattedText t = new FormattedText(szActionDescription, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Verdana"), 12, Brushes.Black);
            dc.DrawText(t, new Point(5, ptTextBoxInMyCoordinates.Y - t.Height - 5));

            t = new FormattedText(szRoomDescription, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Verdana"), 12, Brushes.Black);
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, 2000, t.Height + 12));
            dc.DrawText(t, new Point(5, 5));
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, 10 + t.Height), new Point(2000, 10 + t.Height));

            // The prompt appears next to the input box only while the game is running;
            // adventure_over hides the box.
            if (this.textBox1.Visibility == Visibility.Visible)
            {
                t = new FormattedText("  ------> What now? ", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Verdana"), 12, Brushes.Black);
                dc.DrawText(t, new Point(5, ptTextBoxInMyCoordinates.Y + 4));
            }

        }

        /// <summary>
        /// Only Enter acts. The box is cleared even when parsing fails, and trimming and redrawing
        /// happen after every command.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                int verb;
                NounType noun;
                if (input_command(textBox1.Text, out verb, out noun))
                {
                    do_command(verb, noun);
                }
                textBox1.Text = "";
                this.trim_action_text();
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Echoes the command into the log, splits off the first word as the verb and the rest as
        /// the noun, and matches each by its first four upper-cased letters. For example, "take
        /// silver coin" gives "TAKE", index 6, and "SILV", NounType.SILV. Returns false after
        /// writing a message when either word is unknown, and true with noun none when there is no
        /// second word.
        /// </summary>
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // The position of each entry is the case label that do_command switches on, so this
            // order and that switch must change together. Entry 0 can never match.
            string[] verb_string = new[] {"", "N", "S", "E", "W", "GET", "TAKE", "DROP", "PUT",".", 
						"OPEN", "UNLO", "DIG", "SHAK", "SCOR", "QUIT", "I", "INVE",
						"LOOK", "GO", "PRES", "PUSH", "NORT", "SOUT", "EAST", "WEST",
				   		"WEAR","P","SAVE", "LOAD" };

            // Must keep the same order as the NounType members.
            string[] noun_string = new[] {"", "TRAN", "BUTT", "Q", "X", "EART", "SPAC", "SUIT",
						"HAT", "SHOV", "IRON", "BOX", "DIAM", "RING", "SILV", "COIN",
						"GOLD", "BAFO", "DEAD", "BODY", "PLAT", "SWOR", "KEY", "DOOR",
						"RUG", "CARP", "TREA", "CHES", "GRAV", "HOLE"};
 
            verb = 0;
            noun = NounType.none;
            verb_str = "";
            noun_str = "";
            szActionDescription = szActionDescription + "  ------> What now?  " + szCommand + "\n";

            // get the first word (verb)
            int n = 0;
            // Stops at the first space, or at the end of the line when it has no space.
            while (n < szCommand.Length)
            {
                if (szCommand[n] == ' ')
                    break;
                n++;
            }

            // make verbstr the first word
            verb_str = szCommand.Substring(0, n);

            // get the next word (noun)
            if (n < 30)
            {
                // Only reached when the verb is shorter than 30 characters; skips the run of
                // spaces after it so that next points at the noun's first character, or past the
                // end when there is none.
                int next = n;
                while (next < szCommand.Length)
                {
                    if (szCommand[next] != ' ')
                        break;
                    next++;
                }

                // make nounstr the second word
                if (next < szCommand.Length)
                {
                    // Takes the whole rest of the line, so with "silver coin" only "SILV" counts
                    // later.
                    noun_str = szCommand.Substring(next);
                }
            }

            // find the verb code from the verb string
            string verbbuf = verb_str;
            // Long words are cut to four letters ("NORTH" becomes "NORT", entry 22), but shorter
            // words must match exactly, so "GE" matches nothing.
            if (verbbuf.Length > 4) verbbuf = verbbuf.Substring(0, 4);
            verbbuf = verbbuf.ToUpper();
            n = 1;
            while (n < verb_string.Length && verbbuf != verb_string[n])
                n++;
            if (n < verb_string.Length)
                verb = n;
            else
            {
                szActionDescription = szActionDescription + "I don't know how to \"" + verb_str + "\" something.\n";
                return false;
            }

            // get the noun code from the noun string [if word given]
            if (noun_str != "")
            {
                string nounbuf = noun_str;
                if (nounbuf.Length > 4) nounbuf = nounbuf.Substring(0, 4);
                nounbuf = nounbuf.ToUpper();
                // Relies on each enum value equalling its table index; the loop ends on last when
                // nothing matches.
                for ( noun = NounType.none + 1; noun < NounType.last && nounbuf != noun_string[(int)noun]; noun++) { }
                if (noun == NounType.last)
                {
                    szActionDescription = szActionDescription + "I don't know what \"" + noun_str + "\" is.\n";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends each verb index to its handler; synonyms share a case. show_room runs after every
        /// parsed command, including save and load, so the air check also applies after each move.
        /// </summary>
        private void do_command(int verb, NounType noun)
        {
            switch (verb)
            {
                case 1: case 2: case 3: case 4:	// direction, move around
                    // Verbs 1 to 4 (N, S, E, W) become the exit indices 0 to 3.
                    move_dir(verb - 1);
                    break;

                case 5: case 6:					// get
                    verb_take(noun);
                    break;

                case 7: case 8:		// drop
                    verb_drop(noun);
                    break;

                case 9:		// . (same as get)
                    verb_take(noun);
                    break;

                case 10: case 11:	// open and unlock
                    verb_open(noun);
                    break;

                case 12:			// dig
                    verb_dig();
                    break;

                case 13:			// shake
                    verb_shake(noun);
                    break;

                case 14:			// score
                    verb_score();
                    break;

                case 15:			// quit
                    szActionDescription = szActionDescription + "Coward!\n";
                    show_score();
                    adventure_over();
                    break;

                case 16: case 17:		// inventory
                    verb_inventory();
                    break;

                case 18:			// look
                    verb_look(noun);
                    break;

                case 19:			// go
                    verb_go(noun);
                    break;

                case 20: case 21:	// press = push
                    verb_press(noun);
                    break;

                // NORT, SOUT, EAST and WEST are 22 to 25, which also map to exit indices 0 to 3.
                case 22: case 23: case 24: case 25:	// direction - long form
                    move_dir(verb - 22);
                    break;

                case 26:			// wear
                    verb_wear(noun);
                    break;

                case 27:			// put = drop
                    verb_drop(noun);
                    break;

                case 28:
                    verb_save(); // save
                    break;

                case 29:
                    verb_load();  // load
                    break;
            }

            show_room();
        }

        /// <summary>
        /// For example, from Earth (room 4), south reads exit[1] = 11 and moves the player to the
        /// hat store.
        /// </summary>
        private void move_dir(int direc)
        {
            if (p[cp].exit[direc] == 0)
                szActionDescription = szActionDescription + "There is no way to go that direction.\n";
            else
            {
                cp = p[cp].exit[direc];
                szActionDescription = szActionDescription + "Ok\n";
            }
        }

        /// <summary>
        /// Uses the verb as it was typed, so "get" gives "get what?".
        /// </summary>
        private void verb_what()
        {
            szActionDescription = szActionDescription + verb_str + " what?\n";
        }

        /// <summary>
        /// Turns a noun into an ob index; synonyms such as SPAC and SUIT give the same object. DOOR
        /// gives the closed door (13) when that door lies in the given room, otherwise the open
        /// door (14). Nouns with no object (none, Q, X, EART) give 0, the blank entry, whose room
        /// is 0.
        /// </summary>
        private int MapNounToObject(NounType noun, int room)
        {
            switch (noun)
            {
		case NounType.TRAN:
			return 1;
		case NounType.BUTT:
			return 2;
		case NounType.SPAC: case NounType.SUIT:
			return 3;
		case NounType.HAT:
			return 4;
		case NounType.SHOV:
			return 5;
		case NounType.IRON:  case NounType.BOX:
			return 6;
		case NounType.DIAM:  case NounType.RING:
			return 7;
                case NounType.SILV: case NounType.COIN:
                    return 8;
                case NounType.GOLD: case NounType.BAFO:
                    return 9;
                case NounType.DEAD: case NounType.BODY:
                    return 10;
                case NounType.PLAT: case NounType.SWOR:
                    return 11;
                case NounType.KEY:
                    return 12;
                case NounType.DOOR:
                    if ( ob[13].room == room)
                        return 13;
                    else
                        return 14;
                case NounType.RUG: case NounType.CARP:
                    return 15;
                case NounType.TREA: case NounType.CHES:
                    return 16;
                case NounType.GRAV:
                    return 17;
                case NounType.HOLE:
                    return 18;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Fixed scenery (TRAN through EART, the door, the grave and the hole) is refused before
        /// anything else is checked.
        /// </summary>
        private void verb_take(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun <= NounType.EART || noun == NounType.DOOR || noun == NounType.GRAV || noun == NounType.HOLE)
            {
                szActionDescription = szActionDescription + "It's beyond your power to do that.\n";
                return;
            }

            // The carry count comes before the presence check. With 6 items held, a seventh can
            // still be taken; with 7 held, every take is refused, even of an item that is not
            // here.
            int n = 0;
            for (int i = 1; i < ob.Length; i++)
                if (ob[i].room == 18)
                    n++;
            if (n > 6)
            {
                szActionDescription = szActionDescription + "You are currently holding too much. Try: TAKE INVENTORY\n";
                return;
            }

            int got = MapNounToObject(noun, cp);

            // Carried items have room 18, so taking one again gives "You don't see it here.".
            if (ob[got].room != cp)
            {
                szActionDescription = szActionDescription + "You don't see it here.\n";
                return;
            }

            szActionDescription = szActionDescription + "Ok\n";
            ob[got].room = 18;

            // The key is placed on the floor of the current room; it is not put into the
            // inventory.
            if (got == 15 && ob[12].room == 0) /* taking the rug the first time uncovers the key (12) */
            {
                ob[12].room = cp;
                szActionDescription = szActionDescription + "You've uncovered a " + ob[12].name + "!\n";
            }
        }

        private void verb_inventory()
        {
            szActionDescription = szActionDescription + "You are currently holding the following:\n";
            bool bItemsFound = false;
            int nLineExtent = 0;
            // Starting at 0 is harmless because the blank entry has room 0 and never counts as
            // carried.
            for (int k = 0; k < ob.Length; k++)
                if (ob[k].room == 18)
                {
                    bItemsFound = true;                    
                    if (ob[k].name.Length + nLineExtent > 77)
                    {
                        szActionDescription = szActionDescription + "\n";
                        nLineExtent = 0;
                    }
                    szActionDescription = szActionDescription + ob[k].name + ".  ";
                    nLineExtent += ob[k].name.Length + 3;
                }
            if (!bItemsFound)
                szActionDescription = szActionDescription + "Nothing at all";
            szActionDescription = szActionDescription + "\n";

            if (wearingSuit)
                szActionDescription = szActionDescription + "(You're wearing the space suit)\n";
            if (wearingHat)
                szActionDescription = szActionDescription + "(You're wearing the hat)\n";
        }

        private void verb_drop(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            // Passes 18 as the room so DOOR resolves against what is carried.
            int placed = MapNounToObject(noun, 18);

            if (ob[placed].room != 18)
            {
                szActionDescription = szActionDescription + "You aren't carrying it!\n";
                return;
            }

            ob[placed].room = cp;

            // Dropping the suit or the hat also stops it being worn, so dropping the suit makes
            // rooms 3 to 16 deadly again.
            if (placed == 3)
                wearingSuit = false;
            else if (placed == 4)
                wearingHat = false;

            // Dropping the body in the open grave (room 9) for the first time brings out the
            // platinum sword; in that case the message replaces "Ok".
            if (placed == 10 && cp == 9 && ob[11].room == 0)
            {
                szActionDescription = szActionDescription + "The body thanks you, and drops something at your feet!\n";
                ob[11].room = cp;
            }
            else
                szActionDescription = szActionDescription + "Ok\n";
        }

        /// <summary>
        /// Ignores the noun; the room text is rebuilt by do_command anyway.
        /// </summary>
        private void verb_look(NounType noun)
        {
            szActionDescription = szActionDescription + "You see nothing special.\n";
        }

        /// <summary>
        /// Used by both OPEN and UNLO. The box needs the box and the key in the inventory. The ring
        /// is still in room 0 until the box is opened, and that is how "already is" is detected.
        /// </summary>
        private void verb_open(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun == NounType.IRON || noun == NounType.BOX)
            {
                if (ob[6].room != 18)
                {
                    szActionDescription = szActionDescription + "You aren't carrying it!\n";
                    return;
                }
                if (ob[7].room != 0)
                {
                    szActionDescription = szActionDescription + "It already is.\n";
                    return;
                }
                if (ob[12].room != 18)
                {
                    szActionDescription = szActionDescription + "You don't have a key!\n";
                    return;
                }
                // The ring goes straight into the inventory without the carry count that verb_take
                // uses.
                szActionDescription = szActionDescription + "Inside it is a " + ob[7].name + "!\n";
                ob[7].room = 18;
            }
            else if (noun == NounType.DOOR)
            {
                if (ob[14].room == cp)
                {
                    szActionDescription = szActionDescription + "It's already open.\n";
                    return;
                }
                if (ob[13].room != cp)
                {
                    szActionDescription = szActionDescription + "You don't see it here.\n";
                    return;
                }
                if (ob[12].room != 18)
                {
                    szActionDescription = szActionDescription + "You don't have a key!\n";
                    return;
                }
                // Echoes the typed verb, so "open door" gives "Ok, it's opened.".
                szActionDescription = szActionDescription + "Ok, it's " + verb_str + "ed.\n";
                // The door opens by swapping objects: the closed door goes back to room 0 and the
                // open door takes its place.
                ob[13].room = 0;
                ob[14].room = cp;
            }
            else
            {
                szActionDescription = szActionDescription + "There's no keyhole in a " + noun_str + "!\n";
            }
        }

        /// <summary>
        /// Needs the shovel in the inventory. Each listed room reveals one hidden object, but only
        /// while that object is still in room 0. Once it has been found or taken, digging there
        /// gives "You found nothing special.".
        /// </summary>
        private void verb_dig()
        {
            if (ob[5].room != 18)
            {
                szActionDescription = szActionDescription + "You've nothing to dig with!\n";
                return;
            }

            if (cp == 10 && ob[6].room == 0)
            {
                szActionDescription = szActionDescription + "You found a closed iron box.\n";
                ob[6].room = cp;
            }
            else if (cp == 12 && ob[18].room == 0)
            {
                szActionDescription = szActionDescription + "You found a " + ob[18].name + ".\n";
                ob[18].room = cp;
            }
            else if (cp == 6 && ob[10].room == 0)
            {
                szActionDescription = szActionDescription + "You found a " + ob[10].name + " where it shouldn't be!\n";
                ob[10].room = cp;
            }
            else if (cp == 8 && ob[9].room == 0)
            {
                szActionDescription = szActionDescription + "You found a " + ob[9].name + "!\n";
                ob[9].room = cp;
            }
            else if (cp == 5 && ob[17].room == 0)
            {
                szActionDescription = szActionDescription + "You found a " + ob[17].name + ".\n";
                ob[17].room = cp;
            }
            else
                szActionDescription = szActionDescription + "You found nothing special.\n";
        }

        /// <summary>
        /// Counts the five treasures (ring 7, coin 8, bafoon 9, sword 11, chest 16) that lie in the
        /// score room (room 2). Each is worth 20, so 3 treasures rate 60, and all five end the
        /// game.
        /// </summary>
        private void show_score()
        {
            int nScore = 0;
            if (ob[7].room == 2) nScore++;
            if (ob[8].room == 2) nScore++;
            if (ob[9].room == 2) nScore++;
            if (ob[11].room == 2) nScore++;
            if (ob[16].room == 2) nScore++;

            szActionDescription = szActionDescription + "You scored " + nScore + " treasures.  On a 0 to 100 scale that rates: " + nScore * 20 + "\n";
            if (nScore == 5)
            {
                szActionDescription = szActionDescription + "Congratulations !!!\n";
                adventure_over();
            }
        }

        private void verb_score()
        {
            show_score();
        }

        /// <summary>
        /// The wearing flags are what show_room tests for air and what verb_drop clears; the item
        /// must be in the inventory to be worn.
        /// </summary>
        private void verb_wear(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun == NounType.SPAC || noun == NounType.SUIT)
            {
                if (ob[3].room != 18)
                {
                    szActionDescription = szActionDescription + "You aren't carrying it!\n";
                    return;
                }
                if (wearingSuit)
                {
                    szActionDescription = szActionDescription + "You already are.\n";
                    return;
                }
                szActionDescription = szActionDescription + "Ok\n";
                wearingSuit = true;
            }
            else if (noun == NounType.HAT)
            {
                if (ob[4].room != 18)
                {
                    szActionDescription = szActionDescription + "You aren't carrying it!\n";
                    return;
                }
                if (wearingHat)
                {
                    szActionDescription = szActionDescription + "You already are.\n";
                    return;
                }
                szActionDescription = szActionDescription + "Ok\n";
                wearingHat = true;
            }
            else
                szActionDescription = szActionDescription + "You can't wear a " + noun_str + "!\n";
        }

        /// <summary>
        /// Only BUTT, Q, X and EART pass the range test. The panel starts in room 17, so in
        /// practice the player must be inside the transport. BUTT alone only explains the labels.
        /// </summary>
        private void verb_press(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun < NounType.BUTT || noun > NounType.EART)
            {
                szActionDescription = szActionDescription + "You can't " + verb_str + " a " + noun_str + "!\n";
                return;
            }

            if (ob[2].room != cp)
            {
                szActionDescription = szActionDescription + "There isn't any " + noun_str +
                    " here you can " + verb_str + ".\n";
                return;
            }

            if (noun == NounType.BUTT)
            {
                szActionDescription = szActionDescription + "The buttons are labelled Q, X, and EARTH.  Specify which one you want to " + verb_str + ".\n";
                return;
            }

            // The current destination is read from the transport's east exit, so pressing the
            // button for the planet where it is already parked does nothing.
            if ((noun == NounType.Q && p[17].exit[2] == 3) ||
                (noun == NounType.X && p[17].exit[2] == 1) ||
                (noun == NounType.EART && p[17].exit[2] == 4))
            {
                szActionDescription = szActionDescription + "Nothing happened.\n";
            }
            else
            {
                szActionDescription = szActionDescription + "You are thrust back into your seat as the viewscreen fills with bright,\n"
                                        + "explosive light.  You see an entire galaxy flash before your eyes, then you\n"
                                        + "travel through the void of intergalactic space.  You enter a new galaxy, and\n"
                                        + "land on a planet orbiting a ";
                if (noun == NounType.Q)
                {
                    szActionDescription = szActionDescription + "white dwarf.\n";
                    // Moves both the exit out of room 17 and the transport object, so the player
                    // stays aboard and leaving east reaches the new planet; Q is room 3, X is room
                    // 1 and Earth is room 4.
                    p[17].exit[2] = 3; ob[1].room = 3;
                }
                else if (noun == NounType.X)
                {
                    szActionDescription = szActionDescription + "red giant.\n";
                    p[17].exit[2] = 1; ob[1].room = 1;
                }
                else
                {
                    szActionDescription = szActionDescription + "yellow star.\n";
                    p[17].exit[2] = 4; ob[1].room = 4;
                }
            }
        }

        /// <summary>
        /// Each target can only be entered when its object is in the current room, and entering
        /// sets cp directly without an "Ok". The transport leads to room 17, the open door to the
        /// treasury (15), the grave to room 9 and the hole to room 13.
        /// </summary>
        private void verb_go(NounType noun)
	    {	switch (noun)
            {
                case NounType.none:
			        verb_what();
                    break;
		        case NounType.TRAN:
                    if ( ob[1].room != cp)
				        szActionDescription = szActionDescription + "You don't see it here.\n";
			        else
				        cp = 17;
			        break;
		        case NounType.DOOR:
                    // A closed door in the room gives its own refusal before the check for the
                    // open door.
                    if ( ob[13].room == cp)
				        szActionDescription = szActionDescription + "Sorry, you can only go through open doors.\n";
			        else if ( ob[14].room != cp)
				        szActionDescription = szActionDescription + "You don't see it here.\n";
			        else
				        cp = 15;
			        break;
		        case NounType.GRAV:
                    if ( ob[17].room != cp)
				        szActionDescription = szActionDescription + "You don't see it here.\n";
			        else
				        cp = 9;
			        break;
		        case NounType.HOLE:
                    if ( ob[18].room != cp)
				        szActionDescription = szActionDescription + "You don't see it here.\n";
			        else
				        cp = 13;
			        break;
		        default:
			        szActionDescription = szActionDescription + "You can't go to a " + noun_str + ".\n";
			        break;
	        }
	    }

        /// <summary>
        /// Shaking the carried hat drops the shovel into the current room the first time; after
        /// that, the shovel's room is no longer 0 and nothing happens.
        /// </summary>
        private void verb_shake(NounType noun)
	    {
            if (noun == NounType.none)
            {
                verb_what();
            }
            else if (noun != NounType.HAT)
            {
                szActionDescription = szActionDescription + "Nothing happens.\n";
            }
            else
            {
                if (ob[4].room != 18)
                {
                    szActionDescription = szActionDescription + "You don't have a " + noun_str + "!\n";
                }
                else if (ob[5].room != 0)
                {
                    szActionDescription = szActionDescription + "Nothing special happens.\n";
                }
                else
                {
                    szActionDescription = szActionDescription + "Something falls out.  It's a " + ob[5].name + "!\n";
                    ob[5].room = cp;
                }
            }
        }

        /// <summary>
        /// Works only while the game is running (the input box is visible). It writes one line per
        /// ob entry (19, including the blank one), then the transport's parking room, cp, and the
        /// two wearing flags; verb_load reads them in exactly this order. The flags are written as
        /// "True" or "False", which bool.Parse accepts.
        /// </summary>
        internal void verb_save()
        {
            if (this.textBox1.Visibility != Visibility.Visible)
                return;
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                StreamWriter writer;
                try
                {
                    writer = new StreamWriter(filename);
                }
                catch (Exception ex)
                {
                    szActionDescription += "Error creating file \"" + filename + "\":\n" + ex.Message + "\n";
                    return;
                }
                for (int j = 0; j < ob.Length; j++)
                    writer.WriteLine(ob[j].room);
                writer.WriteLine(p[17].exit[2]); // save disposition of transporter has been used on
                writer.WriteLine(cp);
                writer.WriteLine(wearingHat);
                writer.WriteLine(wearingSuit);
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// After a successful load, brings back the input box and the save menu item if the game
        /// had ended. It rebuilds the room text and redraws whether or not the load worked.
        /// </summary>
        internal void LoadGame()
        {
            if (verb_load())
            {
                if (this.textBox1.Visibility != Visibility.Visible)
                {
                    this.textBox1.Visibility = Visibility.Visible;
                    this.textBox1.Focus();
                    if (owner != null)
                        owner.EnableSaveGameMenuItem(true);
                }
            }
            show_room();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Returns true only after every line has been read. A cancelled dialog returns false
        /// without a message. Fields are assigned as they are read, so a parse failure partway
        /// leaves the earlier ones changed, and the adventure is then ended.
        /// </summary>
        private bool verb_load()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".sav";
            dlg.Filter = "Save files (.sav)|*.sav";

            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                StreamReader reader;
                try
                {
                    reader = new StreamReader(filename);
                }
                catch (Exception ex)
                {
                    szActionDescription += "Could not open \"" + filename + "\":\n" + ex.Message + "\n";
                    return false;
                }
                try
                {
                    string s;
                    for (int j = 0; j < ob.Length; j++)
                    {
                        s = reader.ReadLine();
                        ob[j].room = int.Parse(s);
                    }
                    s = reader.ReadLine();
                    p[17].exit[2] = int.Parse(s); // restore disposition of transporter has been used on
                    s = reader.ReadLine();
                    cp = int.Parse(s);
                    s = reader.ReadLine();
                    wearingHat = bool.Parse(s);
                    s = reader.ReadLine();
                    wearingSuit = bool.Parse(s);
                    reader.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    szActionDescription += "Error reading \"" + filename + "\":\n" + ex.Message + "\n";
                    reader.Close();
                    this.adventure_over();
                 }
            }
            return false;
        }

        /// <summary>
        /// Hiding the box is the game-over state: DrawContents leaves out the prompt, verb_save
        /// refuses to save, and LoadGame checks it. The guard keeps the message to one copy when
        /// this is called twice, for example when quitting with all five treasures, because
        /// show_score has already called it.
        /// </summary>
        private void adventure_over()
        {
            if ( this.textBox1.Visibility != Visibility.Hidden)
            {
                this.textBox1.Visibility = Visibility.Hidden;
                if (owner != null)
                    owner.EnableSaveGameMenuItem(false);
                szActionDescription += "\n\nThe adventure has ended.\n\n";
            }
        }
        #endregion

    }
}
