using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication;
using Communication.Transport;
using Utilities;

namespace Controllers.Terminal
{
    /// <summary>
    /// Raw text link to any device: what is typed is sent as is, and each piece of text received
    /// is published through Data.
    /// </summary>
    public class TerminalSession : IClosableSession, INotifyPropertyChanged
    {
        private readonly CharCommunicationSession _session;
        private string _data;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public TerminalSession(TransportBase transport)
        {
            _session = new CharCommunicationSession(transport);
            _session.LinkReplyConsumer(new ActionBlock<IChunk<string>>(chunk => { if (chunk != null) Data = string.Concat(chunk.Data); }));
        }

        /// <summary>
        /// The text received last; "Data" is raised for every piece, even a repeated one.
        /// </summary>
        public string Data
        {
            get { return _data; }
            private set
            {
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        public string ChannelInfo
        {
            get { return _session.ChannelInfo; }
        }

        public bool IsOpened
        {
            get { return _session.IsOpened; }
        }

        /// <summary>
        /// The tasks end when the link closes.
        /// </summary>
        public Task[] StartAsync()
        {
            return _session.StartAsync();
        }

        public void Send(string text)
        {
            _session.Send(text);
        }

        public void Send(byte[] bytes)
        {
            _session.Send(bytes);
        }

        public void Close()
        {
            _session.Close();
        }

        public Task CloseSessionAsync()
        {
            return _session.CloseSessionAsync();
        }
    }
}
