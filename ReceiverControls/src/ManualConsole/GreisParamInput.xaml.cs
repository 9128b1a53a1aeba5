/*
 * Provides the console's command text box with autocompletion and a history list. On the first
 * Populating event it loads a firmware tree from Resources\FwBase.xml next to the executing
 * assembly. Each Populating event then rebuilds Tips by running a PlaceHolder descent over print
 * and set roots, plus %% and the InitList entries when not Crippled. Pressing Return, or selecting
 * a tip marked SendOnSelect, raises OnEnterEvent with the current text; any other selected tip
 * re-runs completion with its Replace text. AddLastCommand keeps the history most recent first,
 * and on unload up to 50 entries are written back to Config, but only if the tree was loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using System.Xml.Linq;

using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

using AuxControls;
using NetFwBase;

using Controllers.Receiver;

using UColor = System.Windows.Media.Color;
using UserControl = System.Windows.Controls.UserControl;

namespace ReceiverControls.ManualConsole {
    /// <summary>
    /// Interaction logic for GreisParamInput.xaml
    /// </summary>
    public partial class GreisParamInput : UserControl {
        /// <summary>
        /// Set by Init; Parse reads _tree.Items, so Init must run first, which TbCommand_Populating
        /// ensures through _init.
        /// </summary>
        private FwPath _tree;

        public event EventHandler<CommandSendEventArgs> OnEnterEvent;

        private bool _init;

        /// <summary>
        /// Completion entries, cleared and refilled on each Parse.
        /// </summary>
        public Utilities.SmartCollection<PlaceItem> Tips { get; set; } = new Utilities.SmartCollection<PlaceItem>();
        private PlaceItem _selectedCommand = null;
        public bool Crippled { get; set; }

        public PlaceItem SelectedCommand
        {
            get { return _selectedCommand; }
            set
            {
                _selectedCommand = value;

                if (value != null) {
                    // A SendOnSelect tip sends the text box's current text, not the tip's own
                    // value; otherwise its Replace text is fed back through Populating to refresh
                    // the tips.
                    if (value.SendOnSelect) {
                        string command = tbCommand.Text;
                        OnEnterEvent?.Invoke( this, new CommandSendEventArgs { Command = command } );
                    }
                    else
                        TbCommand_Populating( tbCommand, new PopulatingEventArgs( value.Replace ) );
                }
            }
        }

        public string Command {
            get { return tbCommand.Text; }
        }

        public Utilities.SmartCollection<string> LastCommands { get; set; } = new Utilities.SmartCollection<string>();

        public GreisParamInput() {
            InitializeComponent();

            // History starts from the command list saved in Config.
            LastCommands.AddRange(Config.Instance.LastGreisCommands);
        }

        public void Init() {
            string directory = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );

            // Returns without loading when the assembly path has no directory, leaving _init false
            // so the next Populating tries again.
            if (directory == null)
                return;

            var builder = new FwBaseBuilder( XDocument.Load( Path.Combine( directory, "Resources\\FwBase.xml" ) ) );

            _tree = builder.FullTree;
            _init = true;
        }

        /// <summary>
        /// Moves an existing entry to the front instead of duplicating it; for example, history [b,
        /// a] plus a gives [a, b].
        /// </summary>
        public void AddLastCommand(string command) {
            if (LastCommands.Contains( command ))
                LastCommands.Remove( command );
            LastCommands.Insert(0, command);
        }

        private void Parse(string commandText) {
            // The cursor is taken to be on the last character, which is -1 for empty text.
            int cursorPos = commandText.Length - 1;

            Tips.Clear();

            var identifier = new CmdStatementIdentifier();

            if (!String.IsNullOrEmpty( commandText )) {
                identifier.Parse( commandText );
            }
            
            var bPaths = new List<object>
            {
                new PlaceItemContent("print", _tree.Items)
                {
                    SepB = ",/",
                    SendOnSelect = false
                },
                new PlaceItemContent("set", _tree.Items)
                {
                    SepB = ",/",
                    SendOnSelect = false,
                    SetValues = true
                }
            };

            // In full mode the %% root is placed first, and only when identifier.IsExist is false;
            // the InitList entries come after print and set.
            if (!Crippled) {
                if (!identifier.IsExist)
                    bPaths.Insert( 0, new PlaceItemContent( "%%", new List<object>() ) {
                        SendOnSelect = false
                    } );

                bPaths.AddRange( PlaceHolder.InitList );
                }

            // All candidate roots are wrapped under one unnamed item that carries the typed text,
            // an empty path and the cursor, and Descend is run on it.
            var s = new PlaceHolder(new PlaceItem(new PlaceItemContent( string.Empty, bPaths), true, true) {
                Command = commandText,
                CPath = string.Empty,
                CursorPos = cursorPos
            } );

            DescendResult res = s.Descend();

            // Tips stay empty when the text fails to parse or names a path that does not exist.
            if (res.parsed && res.match != MatchRes.NonExistentPath)
                Tips.AddRange( res.helpTip );

            // PopulateComplete runs whether or not any tips were found.
            tbCommand.PopulateComplete();
        }

        private void TbName_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return)
                OnEnterEvent?.Invoke( this, new CommandSendEventArgs {
                    Command = tbCommand.Text
                } );

            // Ctrl toggles automatic completion: a MinimumPrefixLength of -1 turns it off and
            // closes the drop-down, and 1 turns it back on.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) {
                if (tbCommand.MinimumPrefixLength == -1) {
                    tbCommand.MinimumPrefixLength = 1;
                }
                else {
                    tbCommand.MinimumPrefixLength = -1;
                    tbCommand.IsDropDownOpen = false;
                }
            }
        }

        private void LastCommands_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                // Picking a history entry only copies it into the box; it is not sent.
                tbCommand.Text = e.AddedItems[0].ToString();
            }
        }

        private void TbCommand_Populating(object sender, PopulatingEventArgs e)
        {
            // The firmware tree is loaded lazily, on the first population.
            if (!_init) Init();

            Parse( e.Parameter );

            tbCommand.Background = Brushes.White;
        }

        private void TbCommand_GotFocus(object sender, RoutedEventArgs e) {
            tbCommand.IsDropDownOpen = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saved only when Init has run; Take keeps the 50 most recent entries, because new
            // ones are inserted at the front.
            if (_init && LastCommands.Count > 0)
                Config.Instance.LastGreisCommands = LastCommands.Take(50).ToArray();
        }
    }

    /// <summary>
    /// Result of PlaceHolder.Descend: whether the text parsed, the matching tips and the kind of
    /// match, which Parse checks before filling Tips.
    /// </summary>
    class DescendResult
    {
        public bool parsed;
        public List<PlaceItem> helpTip;
        public MatchRes match;
    };

}
