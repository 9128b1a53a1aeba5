/*
 * Gathers wrapped messages of a chosen Id from a session into WrapList, with start and stop done
 * through the GnssReceiver given to the constructor. The link filter reads WrapId for every
 * incoming message, so changing WrapId after linking changes which messages are kept. Stopping
 * disables the messages on the receiver first and then completes the streamer. GetRawMessages
 * joins the bodies without their first byte, the same way IndGyroStreamer does.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Gnss.Greis;
using DorvoTor.Interfaces;

namespace Gnss.Calib
{
    public class RawStreamer : NonEpochStreamer
    {
        private readonly GnssReceiver _gnssReceiver;

        public ObservableCollection<IGnssMessage> WrapList { get; } = new ObservableCollection<IGnssMessage>();

        public RawStreamer(GnssReceiver gnssReceiver)
        {
            _gnssReceiver = gnssReceiver;
        }

        public override string[] NonEpochMessages => new string[] { "RT", "lA", "tA" };

        /// <summary>
        /// Only wrapped messages whose Id equals this value pass the link filter.
        /// </summary>
        public byte WrapId { get; set; }

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            ActionBlock = new ActionBlock<IGnssMessage>(x => ProcessMessage(x));
            return session.TelnerenRawSource.LinkTo(ActionBlock, new DataflowLinkOptions
            {
                PropagateCompletion = true,
            },
                x =>
                {
                    var message = x as WrapGnssMessage;
                    return message != null && message.Id == WrapId;
                });
        }

        protected override void ProcessMessage(IGnssMessage message)
        {
            WrapList.Add(message);
        }

        public override void Clear()
        {
            WrapList.Clear();
        }

        public async Task StartNonEpochStream()
        {
            await _gnssReceiver.OrderMessages(this);
        }

        /// <summary>
        /// Disabling comes before Complete, so the receiver stops sending before the pipeline is
        /// finished.
        /// </summary>
        public async Task StopNonEpochStream()
        {
            await _gnssReceiver.DisableMessages(this);
            await Complete();
        }

        public byte[] GetRawMessages()
        {
            // A body of 4 bytes adds 3 bytes to the result, and an empty WrapList gives an empty
            // array.
            var arrays = WrapList.Select(m => m.Body.Skip(1).ToArray()).ToArray();
            var newArray = new byte[arrays.Sum(a => a.Count())];
            int offset = 0;
            foreach (var array in arrays)
            {
                Buffer.BlockCopy(array, 0, newArray, offset, array.Length);
                offset += array.Length;
            }
            return newArray;
        }
    }
}
