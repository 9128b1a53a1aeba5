using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor;
using DorvoTor.Interfaces;
using DorvoTor.Messages;

namespace Gnss
{
    /// <summary>
    /// A stream of messages that are not epochs (orientation, compass, spoofing...): each one is
    /// decoded and kept as the newest of its id. The stream is expired when nothing came for
    /// ExpiredTimeSpan while linked.
    /// </summary>
    public class NonEpochStreamer : MessageStreamerBase
    {
        private DateTime _lastMessage;

        /// <summary>
        /// Ids of the messages taken; by default those the Em commands order.
        /// </summary>
        public virtual string[] NonEpochMessages => OrderedMessages(Em);

        /// <summary>
        /// Newest decoded message of each id.
        /// </summary>
        public ConcurrentDictionary<string, TelnerenMessage> Messages { get; } = new ConcurrentDictionary<string, TelnerenMessage>();

        /// <summary>
        /// Newest spoofing report (sj); it stays until a newer one is decoded or Clear.
        /// </summary>
        public SpoofSjMessage LastSpoofMessage { get; private set; }

        protected ActionBlock<IGnssMessage> ActionBlock { get; set; }

        /// <summary>
        /// Local time the last message came (or the stream was linked).
        /// </summary>
        public virtual DateTime LastMessage
        {
            get => _lastMessage;
            protected set => _lastMessage = value;
        }

        protected virtual TimeSpan ExpiredTimeSpan => TimeSpan.FromSeconds(5);

        public virtual bool IsExpired => IsLinked && DateTime.Now - LastMessage > ExpiredTimeSpan;

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            var names = NonEpochMessages ?? new string[0];
            ActionBlock = new ActionBlock<IGnssMessage>(x => ProcessMessage(x));
            return session.LinkNonEpochFilteredMessageBlock(ActionBlock, new DataflowLinkOptions { PropagateCompletion = true },
                x => x != null && names.Contains(x.MessType));
        }

        /// <summary>
        /// A fresh link counts as a message, so the stream gets ExpiredTimeSpan to start.
        /// </summary>
        public override async Task LinkToSession(IGnssSession session)
        {
            await base.LinkToSession(session);
            SetLastTime();
        }

        protected virtual void ProcessMessage(IGnssMessage message)
        {
            SetLastTime();
            var decoded = GnssMsgDecoder.DecodeTelnerenMessage(message);
            if (decoded == null) return;
            Messages[message.MessType] = decoded;
            if (decoded is SpoofSjMessage spoof) LastSpoofMessage = spoof;
        }

        protected virtual void SetLastTime()
        {
            LastMessage = DateTime.Now;
        }

        public virtual void Clear()
        {
            Messages.Clear();
            LastSpoofMessage = null;
        }

        /// <summary>
        /// Lets the messages already taken be processed, then ends the block.
        /// </summary>
        protected Task CompleteAction()
        {
            return CompleteBlock(ActionBlock);
        }

        public override async Task Complete()
        {
            await CompleteAction();
            Unlink();
        }
    }
}
