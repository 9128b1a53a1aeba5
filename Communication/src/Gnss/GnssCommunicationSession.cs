/*
 * Specializes the generic communication session for raw GNSS data by overriding its Buffer source
 * block with one BufferBlock of byte arrays held by each instance.
 */
using System.Threading.Tasks.Dataflow;
using Communication.Transport;
using DorvoTor;
using Utilities;
using System;

namespace Communication.Gnss
{
    /// <summary>
    /// Session carrying raw GNSS receiver data
    /// </summary>
    public class GnssCommunicationSession : CommunicationSession<RawGnss>
    {
        protected override ISourceBlock<byte[]> Buffer
        {
            get { return _buffer; }
        }
        /// <summary>
        /// Created once per session, so every read of Buffer returns this same block.
        /// </summary>
        private readonly ISourceBlock<byte[]> _buffer = new BufferBlock<byte[]>();
        
        public GnssCommunicationSession(TransportBase transport, ChunkProtocol<RawGnss> protocol)
            : base(transport, protocol)
        {

        }
    }
}
