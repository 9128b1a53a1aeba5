/*
 * Producer end of the pipeline: byte arrays posted to SourceBlock become IChunk<T> through the
 * handler's ProcessData and then flow to every linked consumer.
 */
using System.Threading.Tasks.Dataflow;

namespace Utilities
{
    public interface IChunkProducer<T>
    {
    }

    public class ChunkProtocol<T> : IChunkProducer<T>
    {
        public TransformBlock<byte[], IChunk<T>> SourceBlock { get; private set; }

        /// <summary>
        /// PropagateCompletion makes completing or faulting SourceBlock also complete each linked
        /// target.
        /// </summary>
        readonly DataflowLinkOptions _linkOptions = new DataflowLinkOptions { PropagateCompletion = true };

        private readonly IChunkHandler<T> _handler;


        public ChunkProtocol(IChunkHandler<T> handler)
        {
            _handler = handler;


            SourceBlock = new TransformBlock<byte[], IChunk<T>>(x => _handler.ProcessData(x));
        }

        public System.IDisposable LinkConsumer(ITargetBlock<IChunk<T>> consumer)
        {
            // Disposing the returned link detaches the consumer.
            return SourceBlock.LinkTo(consumer, _linkOptions);
        }

        /// <summary>
        /// A chunk that fails the predicate is not sent to this consumer; it goes to another link,
        /// and if no link accepts it, it stays in the source's buffer.
        /// </summary>
        public System.IDisposable LinkFilteredConsumer(ITargetBlock<IChunk<T>> consumer, System.Predicate<IChunk<T>> predicate)
        {
            return SourceBlock.LinkTo(consumer, _linkOptions, predicate);
        }
    }
}
