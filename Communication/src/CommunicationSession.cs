using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication.Transport;
using Utilities;

namespace Communication
{
    /// <summary>
    /// Session over one transport: the transport's bytes are queued in Buffer and handed, in
    /// order, to every linked consumer; the protocol that turns them into chunks of T is the first
    /// consumer. Commands go straight to the transport.
    /// </summary>
    public abstract class CommunicationSession<T> : ICommunicationSession
    {
        private readonly ChunkProtocol<T> _protocol;
        private readonly ActionBlock<byte[]> _distributor;
        private readonly object _locker = new object();
        /// <summary>
        /// Replaced, never changed in place, so the distributor can walk it without the lock.
        /// </summary>
        private volatile List<ITargetBlock<byte[]>> _consumers;
        private bool _disposed;

        /// <summary>
        /// The transport's target; must be a block that accepts byte arrays.
        /// </summary>
        protected abstract ISourceBlock<byte[]> Buffer { get; }

        protected CommunicationSession(TransportBase transport, ChunkProtocol<T> protocol)
        {
            Transport = transport;
            _protocol = protocol;
            _consumers = new List<ITargetBlock<byte[]>> {protocol.SourceBlock};
            _distributor = new ActionBlock<byte[]>(Distribute);
            Buffer.LinkTo(_distributor, new DataflowLinkOptions {PropagateCompletion = true});
            // When the transport ends, the consumers (and the protocol, even while it is set
            // aside) learn that no more data will come.
            _distributor.Completion.ContinueWith(t => CompleteConsumers());
            Transport.Target = (ITargetBlock<byte[]>) Buffer;
        }

        public TransportBase Transport { get; }

        public string ChannelInfo
        {
            get { return Transport.ChannelInfo; }
        }

        public bool IsTcp
        {
            get { return Transport is TcpTransport; }
        }

        public bool IsOpened
        {
            get { return Transport.IsOpen; }
        }

        public bool RtsEnable
        {
            get { return Transport.RtsEnable; }
        }

        public int UserBaudRate
        {
            get { return Transport.UserBaudRate; }
        }

        /// <summary>
        /// Rate the local port runs at now; 0 when the transport has none.
        /// </summary>
        public int PortBaudRate
        {
            get { return Transport.PortBaudRate; }
        }

        /// <summary>
        /// Sends the text as ASCII.
        /// </summary>
        public void Send(string command)
        {
            Transport.Send(Encoding.ASCII.GetBytes(command));
        }

        public void Send(byte[] bytes)
        {
            Transport.Send(bytes);
        }

        /// <summary>
        /// Starts reading the transport; the task ends when the link closes.
        /// </summary>
        public Task[] StartAsync()
        {
            return new[] {Transport.AsyncRead()};
        }

        /// <summary>
        /// Disposing the returned link stops the consumer's feed; for a consumer linked with
        /// append false it also gives the feed back to the consumers it replaced.
        /// </summary>
        public IDisposable LinkConsumer(ITargetBlock<byte[]> consumer, bool append = false)
        {
            lock (_locker)
            {
                var replaced = _consumers;
                _consumers = append
                    ? new List<ITargetBlock<byte[]>>(replaced) {consumer}
                    : new List<ITargetBlock<byte[]>> {consumer};
                return new ConsumerLink(() => Unlink(consumer, append ? null : replaced));
            }
        }

        private void Unlink(ITargetBlock<byte[]> consumer, List<ITargetBlock<byte[]>> replaced)
        {
            lock (_locker)
            {
                if (!_consumers.Contains(consumer))
                    return;
                var rest = _consumers.Where(c => c != consumer);
                _consumers = (replaced == null ? rest : replaced.Concat(rest)).Distinct().ToList();
            }
        }

        private async Task Distribute(byte[] data)
        {
            foreach (var consumer in _consumers)
            {
                await consumer.SendAsync(data).ConfigureAwait(false);
            }
        }

        private void CompleteConsumers()
        {
            _protocol.SourceBlock.Complete();
            foreach (var consumer in _consumers)
            {
                consumer.Complete();
            }
        }

        public void ConfigureHandshake()
        {
            Transport.SetHandshake();
        }

        public void ConfigureBaudRate()
        {
            Transport.SetBaudRate();
        }

        public bool PortMatch()
        {
            return Transport.PortMatch();
        }

        /// <summary>
        /// Moves the local port to the rate; false when the transport's rate is fixed or the
        /// port refuses it.
        /// </summary>
        public bool TryBaudRate(int baudRate)
        {
            if (!Transport.IsBaudRateChangable)
                return false;
            try
            {
                Transport.PortBaudRate = baudRate;
                return Transport.PortBaudRate == baudRate;
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
                return false;
            }
        }

        public void Login()
        {
            Transport.Login();
        }

        public void Password()
        {
            Transport.Password();
        }

        /// <summary>
        /// Closes the transport and ends the feed, so the consumers complete.
        /// </summary>
        public void Close()
        {
            Transport.Close();
            Buffer.Complete();
        }

        public Task CloseSessionAsync()
        {
            return Task.Run(() => Close());
        }

        public void Dispose()
        {
            lock (_locker)
            {
                if (_disposed)
                    return;
                _disposed = true;
            }
            Close();
            Transport.Dispose();
        }

        private class ConsumerLink : IDisposable
        {
            private Action _unlink;

            public ConsumerLink(Action unlink)
            {
                _unlink = unlink;
            }

            public void Dispose()
            {
                var unlink = _unlink;
                _unlink = null;
                if (unlink != null)
                    unlink();
            }
        }
    }
}
