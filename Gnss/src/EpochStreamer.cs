using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor;
using DorvoTor.Interfaces;
using DorvoTor.Messages;

namespace Gnss
{
    /// <summary>
    /// Assembles the ordered epoch messages, from the receiver time (RT, "~~") to the epoch end
    /// (ET, "::"), into LastEpoch and raises "LastEpoch" for each complete epoch.
    /// </summary>
    public class EpochStreamer : MessageStreamerBase
    {
        private ActionBlock<IGnssMessage> _actionBlock;
        private Dictionary<string, byte[]> _messages;
        private ReceiverTimeMessage _time;
        private EpochInfo _lastEpoch;
        private uint _count;

        public EpochInfo LastEpoch
        {
            get => _lastEpoch;
            private set
            {
                _lastEpoch = value;
                RaisePropertyChanged(nameof(LastEpoch));
            }
        }

        /// <summary>
        /// Takes the messages the Em commands order.
        /// </summary>
        protected override IDisposable LinkBlock(IGnssSession session)
        {
            var names = OrderedMessages(Em);
            _messages = null;
            _actionBlock = new ActionBlock<IGnssMessage>(x => ProcessMessage(x));
            return session.LinkEpochFilteredMessageBlock(_actionBlock, new DataflowLinkOptions { PropagateCompletion = true },
                x => x != null && names.Contains(x.MessType));
        }

        /// <summary>
        /// A receiver time opens an epoch (again with the same time it keeps the open one, as when
        /// another stream sends its own RT), the epoch end closes it; messages outside an epoch
        /// and epochs with nothing but their time are dropped.
        /// </summary>
        private void ProcessMessage(IGnssMessage message)
        {
            switch (message.MessType)
            {
                case "~~":
                    var time = GnssMsgDecoder.DecodeTelnerenMessage(message) as ReceiverTimeMessage;
                    if (time == null || (_messages != null && _time != null && _time.Tod == time.Tod)) return;
                    _time = time;
                    _messages = new Dictionary<string, byte[]>();
                    return;
                case "::":
                    if (_messages == null || _messages.Count == 0) return;
                    var epoch = new EpochInfo(_messages, _time, true) { Num = _count++ };
                    _messages = null;
                    LastEpoch = epoch;
                    return;
                default:
                    if (_messages != null && message.Body != null) _messages[message.MessType] = message.Body;
                    return;
            }
        }

        public override async Task Complete()
        {
            Unlink();
            await CompleteBlock(_actionBlock);
        }
    }
}
