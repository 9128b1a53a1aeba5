using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor.Interfaces;

namespace Gnss
{
    /// <summary>
    /// A session's wrap-message source as the streamers see it (TelnerenRawSource): their links
    /// go ahead of the session's own ones (the decoder of ids below 50, then the drop of what no
    /// one takes), so a streamer gets every message its filter accepts, whatever its id.
    /// </summary>
    internal class StreamerSourceBlock : ISourceBlock<IGnssMessage>
    {
        private readonly ISourceBlock<IGnssMessage> _source;

        public StreamerSourceBlock(ISourceBlock<IGnssMessage> source)
        {
            _source = source;
        }

        public IDisposable LinkTo(ITargetBlock<IGnssMessage> target, DataflowLinkOptions linkOptions)
        {
            var options = linkOptions ?? new DataflowLinkOptions();
            return _source.LinkTo(target, new DataflowLinkOptions
            {
                PropagateCompletion = options.PropagateCompletion,
                MaxMessages = options.MaxMessages,
                Append = false
            });
        }

        public Task Completion => _source.Completion;

        public void Complete()
        {
            _source.Complete();
        }

        public void Fault(Exception exception)
        {
            _source.Fault(exception);
        }

        public IGnssMessage ConsumeMessage(DataflowMessageHeader messageHeader, ITargetBlock<IGnssMessage> target,
            out bool messageConsumed)
        {
            return _source.ConsumeMessage(messageHeader, target, out messageConsumed);
        }

        public bool ReserveMessage(DataflowMessageHeader messageHeader, ITargetBlock<IGnssMessage> target)
        {
            return _source.ReserveMessage(messageHeader, target);
        }

        public void ReleaseReservation(DataflowMessageHeader messageHeader, ITargetBlock<IGnssMessage> target)
        {
            _source.ReleaseReservation(messageHeader, target);
        }
    }
}
