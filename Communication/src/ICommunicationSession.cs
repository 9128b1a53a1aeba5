using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication.Transport;

namespace Communication
{
    /// <summary>
    /// Link to one device, serial or TCP, that sends raw commands and hands received chunks to the
    /// linked dataflow consumers.
    /// </summary>
    public interface ICommunicationSession : IClosableSession, IDisposable
    {
        string ChannelInfo { get; }
        bool IsTcp { get; }
        void Send(string command);
        void Send(byte[] bytes);
        /// <summary>
        /// Returns the session's running tasks so the caller can watch or await them.
        /// </summary>
        Task[] StartAsync();        
        void Close();
        /// <summary>
        /// Specify a consumer to handle messages processed by the session. If append is true specified
        /// consumer will be receiving messages in addition to current ones.
        /// If append is false, specified consumer will become the only consumer to receive messages.
        /// Previously linked consumers will only keep receiving messages currently in queue, but
        /// no new ones.
        /// Default is append=false.
        /// </summary>
        /// <param name="consumer"></param>
        /// <param name="append"></param>
        IDisposable LinkConsumer(ITargetBlock<byte[]> consumer, bool append = false);

        void ConfigureHandshake();
        void ConfigureBaudRate();
        bool RtsEnable { get; }
        int UserBaudRate { get; }
        bool PortMatch();
        void Login();
        void Password();
        TransportBase Transport { get; }
    }
}
