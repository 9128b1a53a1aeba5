using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Communication;

namespace Controllers.Terminal
{
    /// <summary>
    /// A raw terminal on one channel: sends typed text and files, and can log what comes back to
    /// a file.
    /// </summary>
    public class TerminalViewModel : IDeviceViewModel, INotifyPropertyChanged
    {
        private readonly object _logLock = new object();
        private StreamWriter _log;
        private bool _finished;
        private string _customName;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public TerminalViewModel(TerminalSession session)
        {
            Session = session;
            Session.PropertyChanged += OnSessionChanged;
        }

        public TerminalSession Session { get; }

        /// <summary>
        /// The main window's device list, shared with the other devices.
        /// </summary>
        public ObservableCollection<IDeviceViewModel> Terminals { get; set; }

        public void Send(string text)
        {
            Session.Send(text);
        }

        /// <summary>
        /// Sends the file's bytes unchanged.
        /// </summary>
        public void LoadBinaryData(string fileName)
        {
            Session.Send(File.ReadAllBytes(fileName));
        }

        public bool IsLogging
        {
            get { return _log != null; }
        }

        /// <summary>
        /// Text received from now on is appended to the file, which is created or overwritten.
        /// </summary>
        public void StartLogging(string path)
        {
            lock (_logLock)
            {
                _log?.Dispose();
                _log = new StreamWriter(path, false) {AutoFlush = true};
            }
            RaisePropertyChanged(nameof(IsLogging));
        }

        public void StopLogging()
        {
            lock (_logLock)
            {
                if (_log == null)
                    return;
                _log.Dispose();
                _log = null;
            }
            RaisePropertyChanged(nameof(IsLogging));
        }

        private void OnSessionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(TerminalSession.Data))
                return;
            lock (_logLock)
            {
                _log?.Write(Session.Data);
            }
        }

        #region IDeviceViewModel

        public void RemoveViewModel()
        {
            Terminals?.Remove(this);
        }

        public void Disconnect()
        {
            Session.Close();
        }

        public Task DisconnectAsync()
        {
            return Session.CloseSessionAsync();
        }

        /// <summary>
        /// Called once the session has ended; the log is closed.
        /// </summary>
        public void Finish()
        {
            _finished = true;
            StopLogging();
            RaisePropertyChanged(nameof(Connected));
        }

        public string ChannelInfo
        {
            get { return Session.ChannelInfo; }
        }

        public bool Connected
        {
            get { return !_finished && Session.IsOpened; }
        }

        /// <summary>
        /// A terminal has no device identity; its channel stands for it.
        /// </summary>
        public string Id
        {
            get { return ChannelInfo; }
        }

        public ConnectionProtocolType Protocol
        {
            get { return ConnectionProtocolType.Direct; }
        }

        public string CustomName
        {
            get { return _customName; }
            set
            {
                _customName = value;
                RaisePropertyChanged(nameof(CustomName));
            }
        }

        /// <summary>
        /// A terminal keeps no settings between sessions.
        /// </summary>
        public void Restore()
        {
        }

        public bool CanClose
        {
            get { return true; }
        }

        /// <summary>
        /// Terminal channels are never restored (only the receiver strategy marks a channel
        /// restorable), so the three restore notices below are not expected here.
        /// </summary>
        public void TryRestoreConnection(string info)
        {
        }

        public void FaultRestoreConnection(string message)
        {
        }

        public void WaitRestoreConnection(int delay, string info)
        {
        }

        #endregion
    }
}
