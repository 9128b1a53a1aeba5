/*
 * Code-behind for a WPF console control that sends typed commands to the terminal selected by
 * `capture` and shows that terminal's incoming data. Commands declared as resources are bound by
 * their resource key, and Execute dispatches on that key to sending, script loading, a log toggle
 * or clearing the output. When `capture` reports a new Terminal, the control moves its Session
 * subscription to it, so new data flows through OnDataChanged and OnData into AutoScrollOutput on
 * the UI thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using AuxControls;
using Controllers.Terminal;
using LocalResources.Properties;
using Timer = System.Timers.Timer;
using UIUtilities = AuxControls.UIUtilities;

namespace ReceiverControls.ManualConsole
{
    public partial class ManualInput
    {
        /// <summary>
        /// Built once in the constructor around textOut; Clear and OnData both write the output
        /// only through it.
        /// </summary>
        public TbOutputStrategy AutoScrollOutput { get; private set; }

        /// <summary>
        /// Remembers which terminal's Session carries our handler, so that handler can be removed
        /// when `capture` switches terminals.
        /// </summary>
        private TerminalViewModel _subscribedTerminal;

        public ManualInput()
        {
            InitializeComponent();

            CommandConsole.OnEnterEvent += (CommandConsoleOnEnterEvent);

            new Paragraph();
            AutoScrollOutput = new TbOutputStrategy(textOut, 100000, 2000);

            // Each resource whose value is a RoutedCommand gets a binding whose key string picks
            // the branch in Execute; CanExecute is always true. keyStr is a per-iteration local,
            // so each lambda keeps its own key.
            foreach (Object key in Resources.Keys)
            {
                var command = Resources[key] as RoutedCommand;
                if (command == null)
                {
                    continue;
                }
                var keyStr = key.ToString();
                CommandBindings.Add(new CommandBinding(command,
                    (sender, e) => { Execute(keyStr, sender); }, (sender, e) => { e.CanExecute = true; }));
            }

            capture.PropertyChanged += TerminalChanged;
        }

        /// <summary>
        /// Unsubscribing before resubscribing keeps at most one Session wired to OnDataChanged. If
        /// the new Terminal is null, manualTb keeps its previous DataContext.
        /// </summary>
        private void TerminalChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Terminal")
            {
                return;
            }

            if (_subscribedTerminal != null)
            {
                _subscribedTerminal.Session.PropertyChanged -= OnDataChanged;
                _subscribedTerminal = null;
            }

            if (capture.Terminal == null)
            {
                return;
            }

            _subscribedTerminal = capture.Terminal;
            _subscribedTerminal.Session.PropertyChanged += OnDataChanged;
            manualTb.DataContext = capture.Terminal;
        }

        /// <summary>
        /// Pressing Enter in the console behaves the same as the cmdSend command.
        /// </summary>
        private  void CommandConsoleOnEnterEvent(object sender, EventArgs e)
        {
            if (capture.Terminal == null)
            {
                return;
            }
            Send(capture.Terminal);
        }

        /// <summary>
        /// Every branch needs a selected terminal; unknown keys fall through and do nothing. Both
        /// logging keys reach Log, which decides from IsLogging whether to start or stop.
        /// </summary>
        private void Execute(string key, object sender)
        {
            if (capture.Terminal == null)
            {
                return;
            }

            if (key == "cmdSend")
            {
                Send(capture.Terminal);
            }
            else if (key == "cmdSendFile")
            {
                SendScript(capture.Terminal);
            }
            else if (key == "cmdStopMessage")
            {
                Send(capture.Terminal, "dm");
            }
            else if (key == "cmdStartLogging" || key == "cmdStopLogging")
            {
                Log(capture.Terminal);
            }
            else if (key == "cmdClear")
            {
                Clear();
            }
        }

        /// <summary>
        /// The command gets a CRLF appended before sending, for example "dm" goes out as "dm\r\n",
        /// and the bare command is added to the console's history.
        /// </summary>
        private void Send(TerminalViewModel terminal, string command)
        {
            terminal.Send(command + "\r\n");
            CommandConsole.AddLastCommand(command);
        }

        private void Send(TerminalViewModel terminalModel)
        {
            Send(terminalModel, CommandConsole.Command);
        }

        private void Clear()
        {
            AutoScrollOutput.ClearData();
        }

        /// <summary>
        /// Any exception from starting or stopping is shown in an error box rather than propagating
        /// to the command binding.
        /// </summary>
        private void Log(TerminalViewModel terminalModel)
        {
            try
            {
                if (terminalModel.IsLogging)
                {
                    terminalModel.StopLogging();
                    return;
                }

                StartLogging(terminalModel);
            }

            catch (Exception ex)
            {
                UIUtilities.ShowErrorMessageBox(ex.Message);
            }
        }

        private static string RemoveLastLineEnd(string value)
        {
            if (value.EndsWith("\r\n"))
            {
                return value.Substring(0, value.Length - "\r\n".Length);
            }

            if (value.EndsWith("\n"))
            {
                return value.Substring(0, value.Length - "\n".Length);
            }

            return value;
        }

        private static bool IsPrintableCharacter(char candidate)
        {
            var next = (int) candidate;
            var printableMin = (int) ' ';
            var printableMax = (int) '\x007F';
            return next >= printableMin && next <= printableMax;
        }

        /// <summary>
        /// A cancelled dialog changes nothing; the remembered script folder is updated only after
        /// LoadBinaryData returns without throwing.
        /// </summary>
        private void SendScript(TerminalViewModel terminalModel)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            terminalModel.LoadBinaryData(dlg.FileName);
            Config.Instance.LastPathLoadedScript = Path.GetDirectoryName(dlg.FileName);
        }

        /// <summary>
        /// A null or empty path means the save dialog was cancelled, so logging is not started and
        /// the remembered log folder stays as it was.
        /// </summary>
        private void StartLogging(TerminalViewModel terminalModel)
        {
            var saveFilePath = UIUtilities.GetSaveFilePath("Log.log", LocalResources.Properties.Resources.SaveLogFileString,
                                                           Config.Instance.LastPathLogFile, LocalResources.Properties.Resources.LogFilterString);

            if (String.IsNullOrEmpty(saveFilePath))
            {
                return;
            }

            terminalModel.StartLogging(saveFilePath);

            Config.Instance.LastPathLogFile = Path.GetDirectoryName(saveFilePath);
        }

        /// <summary>
        /// Dispatcher.Invoke shows the box on the UI thread and blocks the calling thread until the
        /// action has run.
        /// </summary>
        public void OnError(string error)
        {
            Dispatcher.Invoke(new Action(() => { UIUtilities.ShowErrorMessageBox(error);  }));
        }

        /// <summary>
        /// Only "Data" changes matter. The data is read inside the dispatched action from the
        /// terminal selected at that moment, not from the sender.
        /// </summary>
        private void OnDataChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Data")
            {
                return;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                if (capture.Terminal == null)
                {
                    return;
                }
                OnData(capture.Terminal.Session.Data);
            }));
        }

        /// <summary>
        /// Null data is ignored. The Invoke lets this be called from any thread, including the UI
        /// thread, as OnDataChanged does.
        /// </summary>
        public void OnData(string data)
        {
            if (data == null)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                AutoScrollOutput.AddData(data);
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
