using System;
using System.Threading.Tasks.Dataflow;
using Communication;
using Communication.Transport;
using Utilities;

namespace Controllers
{
    /// <summary>
    /// Session over one transport whose bytes are read as text (CharChunkHandler); every text
    /// chunk goes to all linked reply consumers, not just the first one.
    /// </summary>
    internal class CharCommunicationSession : CommunicationSession<string>
    {
        private readonly ISourceBlock<byte[]> _buffer = new BufferBlock<byte[]>();
        private readonly BroadcastBlock<IChunk<string>> _replies = new BroadcastBlock<IChunk<string>>(chunk => chunk);

        protected override ISourceBlock<byte[]> Buffer
        {
            get { return _buffer; }
        }

        public CharCommunicationSession(TransportBase transport)
            : this(transport, new ChunkProtocol<string>(new CharChunkHandler()))
        {
        }

        private CharCommunicationSession(TransportBase transport, ChunkProtocol<string> protocol)
            : base(transport, protocol)
        {
            protocol.LinkConsumer(_replies);
        }

        /// <summary>
        /// Consumers see only the chunks that arrive after they are linked.
        /// </summary>
        public IDisposable LinkReplyConsumer(ITargetBlock<IChunk<string>> consumer)
        {
            return _replies.LinkTo(consumer, new DataflowLinkOptions {PropagateCompletion = true});
        }
    }
}
