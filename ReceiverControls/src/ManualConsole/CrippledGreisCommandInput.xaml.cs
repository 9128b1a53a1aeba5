/*
 * Hosts a restricted GREIS command console that sends commands typed by hand or read from a script
 * file and shows the replies. The constructor switches the embedded input into its crippled mode
 * and binds every RoutedCommand in the control's resources to Execute by its resource key.
 * Pressing Return in the input also runs the send path. Execute checks for a connected
 * IGnssViewModel, then dispatches to Send, SendScript or Clear, and writes any exception as red
 * text. Send and LoadScript turn text into commands with GreisParamUtilities.Parse, pass them to
 * model.GetParams in one batch, and render the replies into the RichCommandOut flow document,
 * which is trimmed once it grows past a block limit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

using Controllers;
using Controllers.Receiver;
using Gnss;
using Gnss.Greis;
using NetInterfaces;

using Utilities;
using UIUtilities = AuxControls.UIUtilities;

using Message = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Forms = System.Windows.Forms;

namespace ReceiverControls.ManualConsole {
    /// <summary>
    ///     Interaction logic for CrippledGreisCommandInput.xaml
    /// </summary>
    public partial class CrippledGreisCommandInput : UserControl, IReplyOutput {
        /// <summary>
        ///     Greis valid commands regex pattern
        /// </summary>
        public static Regex ValidCommandRegEx = new Regex( "(%[^%]*%)?((set|print|em|list|dm|out|create|remove|init)(,[^;]+)?)" );
        /// <summary>
        /// Script lines starting with # are echoed to the output and never sent to the device.
        /// </summary>
        private static readonly Regex ScriptCommentRegEx = new Regex( "^#" );
        /// <summary>
        /// Splits a raw reply of the form "{none} {reply} {comment}" or "{error} {reply} {comment}"
        /// into a status group and two braced groups; the braces are removed later by Trim.
        /// </summary>
        private static readonly Regex TclReplyRegEx = new Regex( "^({none}|{error}) ({.*}) ({.*})" );

        /// <summary>
        /// Built in the constructor from blueColor, because a field initializer cannot read another
        /// instance field.
        /// </summary>
        readonly SolidColorBrush blueForeground;
        private Color blueColor = (Color)ColorConverter.ConvertFromString( "#FF2398FF" );
        private readonly SolidColorBrush foregroundArrow = Brushes.ForestGreen;
        private readonly SolidColorBrush redForeground = Brushes.DarkRed;
        private readonly SolidColorBrush grayForeground = new SolidColorBrush(Color.FromRgb(95, 95, 95));

        public CrippledGreisCommandInput() {
            InitializeComponent();
            // In GreisParamInput this limits completion to the print and set roots, dropping the
            // %% prefix and the InitList entries.
            CommandConsole.Crippled = true;

            // Register commands
            foreach (object res in Resources.Keys) {
                if (Resources[res] is RoutedCommand) {
                    // keyStr is a fresh local on each pass, so each binding calls Execute with its
                    // own resource key; CanExecute is always true, and the real checks happen
                    // inside Execute.
                    string keyStr = res.ToString();

                    CommandBindings.Add(
                        new CommandBinding( (RoutedCommand)Resources[res],
                            async ( s, e ) => { await Execute( keyStr, e.OriginalSource ); },
                            ( s, e ) => { e.CanExecute = true; } ) );
                }
            }

            // Pressing Return, or picking a tip marked SendOnSelect, goes through the same cmdSend
            // path as the bound command.
            CommandConsole.OnEnterEvent += SendCommand;

            blueForeground = new SolidColorBrush( blueColor );
        }

        /// <summary>
        /// async void matches the event signature; Execute catches its own exceptions, so none
        /// escape from here.
        /// </summary>
        private async void SendCommand( object sender, CommandSendEventArgs e ) {
            await Execute( "cmdSend", null );
        }

        /// <summary>
        ///     Execute command
        /// </summary>
        /// <param name="key">Command id</param>
        /// <param name="originalSource"></param>
        private async Task Execute(string key, object originalSource) {
            // Nothing happens when the DataContext is not a GNSS view model, and a disconnected
            // model shows the busy message instead of sending anything.
            var model = DataContext as IGnssViewModel;

            if (model == null) return;

            // if device not connected.
            if (!model.Connected) {
                UIUtilities.ShowErrorMessageBox( LocalResources.Properties.Resources.ReceiverBusyString );
                return;
            }

            model.ActivityStatus.ClearAction();

            try {
                switch (key) {
                    case "cmdSend":
                        // Only a command whose replies are all OK is added to the history, so
                        // rejected commands are not offered again.
                        if (await Send( CommandConsole.Command, model ) == OperationResult.Ok)
                            CommandConsole.AddLastCommand( CommandConsole.Command );
                        break;
                    case "cmdSendFile":
                        await SendScript( model );
                        break;
                    case "cmdClear":
                        Clear();
                        break;
                }
            }
            catch (Exception e) {
                // Any failure, including a script file that cannot be read or parsed, is logged
                // and shown in red in the output instead of being propagated.
                Logger.TraceError( e );
                Dispatcher.Invoke( (Action) (() => OutputError( e.Message )) );
            }
        }

        /// <summary>
        ///     Clears output window
        /// </summary>
        private void Clear() {
            RichCommandOut.Document.Blocks.Clear();
        }

        /// <summary>
        ///     Parses the command and sends it to the device
        /// </summary>
        /// <param name="command">Greis command</param>
        /// <param name="model"></param>
        private async Task<OperationResult> Send(string command, IGnssViewModel model) {
            // Each regex match becomes one command, and text outside the matches is ignored; for
            // example, "set,/a,1;print,/b" gives two matches, "set,/a,1" and "print,/b".
            MatchCollection matches = ValidCommandRegEx.Matches( command );

            // A line without any recognised verb is reported, and nothing is sent.
            if (matches.Count == 0) {
                Dispatcher.Invoke( (Action) (() => OutputError( "Invalid Greis Command > " + command )) );
                return OperationResult.Failed;
            }

            var commands = new List<IGreisCommand>();

            for (int i = 0; i < matches.Count; i++)
                commands.Add( GreisParamUtilities.Parse(matches[i].Value) );

            // All matched commands go out in one GetParams call, and the replies are written in
            // the order they are returned.
            IGreisReply[] res = await model.GetParams( commands.ToArray() );

            Dispatcher.Invoke( (Action) (() => Output( res )) );

            // Returns Ok only when every reply is OK; an empty reply array also yields Ok, because
            // All is true on an empty sequence.
            return res.All(r => r.Ok) ? OperationResult.Ok : OperationResult.Failed;
        }

        /// <summary>
        ///     Opens ascii txt file of Greis commands and writes its contents to the device
        /// </summary>
        public async Task<OperationResult> SendScript( IGnssViewModel model ) {
            // The filter lists txt and log files but also *.*, so any file can be chosen.
            var openFileDilog = new Forms.OpenFileDialog { Filter = "Txt script|*.txt;*.log;*.*" };

            // Cancelling the dialog returns Canceled without contacting the device or updating the
            // saved folder.
            if (openFileDilog.ShowDialog() != Forms.DialogResult.OK)
                return OperationResult.Canceled;

            await LoadScript( openFileDilog.FileName, model );

            // The folder is stored only after LoadScript finishes; if LoadScript throws, this line
            // is skipped.
            Config.Instance.LastPathLogFile = Path.GetDirectoryName( openFileDilog.FileName );

            return OperationResult.Ok;
        }

        /// <summary>
        /// Reads the file line by line: empty lines are skipped, lines starting with # are echoed
        /// at once, and every other line is parsed as one command as written, without the
        /// ValidCommandRegEx filter that Send applies.
        /// </summary>
        public async Task LoadScript(string path, IGnssViewModel model) {
            var commands = new List<GreisCommand>();

            using (var sr = new StreamReader( File.OpenRead( path ) )) {
                string line;
                
                while ((line = sr.ReadLine()) != null) {
                    if (!string.IsNullOrEmpty( line )) {
                        if (ScriptCommentRegEx.Match( line ).Success) {
                            // Comment echoes appear before any replies, because the commands are
                            // sent only after the whole file has been read.
                            Dispatcher.Invoke( (Action) (() => Output( new[] { line } )) );
                        }
                        else {
                            commands.Add( GreisParamUtilities.Parse( line ) );
                        }
                    }
                }

                sr.Close();
            }

            // The whole script goes out as a single batch; a file with only comments sends an
            // empty array.
            IGreisReply[] res = await model.GetParams( commands.ToArray() );

            Dispatcher.Invoke( (Action) (() => Output( res )) );
        }

        /// <summary>
        /// Raw tcl replies output
        /// </summary>
        /// <param name="replies">Array replies frais tcl commander</param>
        public void Output(string[] replies) {
            // Wrapped in Dispatcher.Invoke so it can be called from any thread.
            Dispatcher.Invoke( (Action) (() => {
                FlowDocument mcFlowDoc = RichCommandOut.Document;

                foreach (string reply in replies) {
                    Paragraph paraRes = null;
                    // A reply is shown as OK or as an error only when it matches the
                    // {none}/{error} pattern; any other text falls back to plain blue text.
                    Match tclMatch = TclReplyRegEx.Match( reply );

                    if (tclMatch.Success) {
                        GroupCollection groups = tclMatch.Groups;

                        // A successful match always has four groups (the whole match plus three
                        // captures), so this check passes whenever tclMatch succeeds.
                        if (groups.Count >= 4) {
                            // Trim removes every leading and trailing brace, so "{abc}" gives
                            // "abc".
                            string rowReply = groups[2].Value.Trim(new[] {'{', '}'});
                            string comment = groups[3].Value.Trim( new[] { '{', '}' } );

                            if (groups[1].Value == "{none}")
                                paraRes = OutputOk( rowReply, comment );
                            else if (groups[1].Value == "{error}")
                                paraRes = OutputReplyError( rowReply, comment );
                        }
                    }

                    if (paraRes == null)
                        paraRes = OutputNonGreis( reply );

                    mcFlowDoc.Blocks.Add( paraRes );

                    RichCommandOut.ScrollToEnd();
                }

                // At most the single oldest block is removed on each call, so a large batch can
                // leave the document above 600 blocks until later calls trim it further.
                if (mcFlowDoc.Blocks.Count > 600)
                    mcFlowDoc.Blocks.Remove( mcFlowDoc.Blocks.FirstBlock );
            } ) );
        }

        private Paragraph OutputOk(string reply, string comment) {
            var para = new Paragraph();

            // For comment "c1" and reply " abc " this gives "%c1%\tabc\t", which is shown after a
            // green arrow and before a green OK.
            reply = string.Format(CultureInfo.InvariantCulture, "%{0}%\t{1}\t", comment, reply.Trim());

            string confirm = "OK";
            para.Inlines.Add( new Run( "> " ) { Foreground = foregroundArrow } );
            para.Inlines.Add( new Run( reply ) { Foreground = grayForeground } );
            para.Inlines.Add( new Run( confirm ) { Foreground = foregroundArrow } );

            return para;
        }

        /// <summary>
        /// Error lines show the comment in blue, a tab, then the raw text in red, without the %
        /// delimiters that OutputOk adds.
        /// </summary>
        private Paragraph OutputReplyError(string rowReply, string comment) {
            return new Paragraph {
                Inlines = {
                    new Run( "> " ){ Foreground = redForeground },
                    new Run( comment ){ Foreground = blueForeground},
                    new Run( "\t" ){ Foreground = grayForeground},
                    new Run( rowReply ){ Foreground = redForeground},
                }
            };
        }

        /// <summary>
        /// Used for any text that is not a recognised reply, including # script comments.
        /// </summary>
        private Paragraph OutputNonGreis(string output) {
            return new Paragraph {
                Inlines = {
                    new Run( output ){ Foreground = blueForeground}
                }
            };
        }

        /// <summary>
        /// Unlike the string overload, this writes to RichCommandOut directly, so both callers
        /// invoke it through Dispatcher.Invoke.
        /// </summary>
        private void Output(IGreisReply[] replies) {
            FlowDocument mcFlowDoc = RichCommandOut.Document;

            foreach (IGreisReply reply in replies) {
                Paragraph para = null;

                if (reply.Ok)
                    para = OutputOk( reply.Reply.Trim(), reply.Comment );
                else
                    para = OutputReplyError( string.IsNullOrEmpty(reply.Raw) ? string.Empty : reply.Raw.Trim(), reply.Comment );

                mcFlowDoc.Blocks.Add( para );

                RichCommandOut.ScrollToEnd();
            }

            // Same single-block trim as the string overload, with the same 600-block limit.
            if (mcFlowDoc.Blocks.Count > 600)
                mcFlowDoc.Blocks.Remove( mcFlowDoc.Blocks.FirstBlock );
        }

        private void OutputError(string message) {
            var para = new Paragraph();
            FlowDocument doc = RichCommandOut.Document;

            SolidColorBrush br = redForeground;
            para.Inlines.Add( new Run( message ) { Foreground = br } );
            doc.Blocks.Add( para );

            // The count covers every block in the shared document, not only errors, so an error
            // written when more than 100 blocks exist removes the oldest line of any kind.
            if (doc.Blocks.Count > 100)
                doc.Blocks.Remove( doc.Blocks.FirstBlock );

            RichCommandOut.ScrollToEnd();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
