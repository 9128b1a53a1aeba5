/*
 * Collects the receiver's gyro messages into a list for calibration. When the streamer is linked,
 * a filter passes only wrapped messages whose Id is 4. Each accepted message is appended to AvList
 * and counted. The Avs property decodes the list on every read, and GetRawMessages joins the
 * message bodies into a single buffer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using Gnss.Greis;
using DorvoTor;
using DorvoTor.Interfaces;
using DorvoTor.Messages;

namespace Gnss.Calib
{
    public class IndGyroStreamer : NonEpochStreamer
    {
        public override string[] NonEpochMessages => new [] { "aV" };
        public ObservableCollection<IGnssMessage> AvList { get; } = new ObservableCollection<IGnssMessage>();

        public AvMessage[] Avs => AvList
            .Select(m => m.GetWrappedMessage())
            .Select(m => GnssMsgDecoder.DecodeAvMessage(m.Body, m.Header))
            .ToArray();

        /// <summary>
        /// Kept apart from AvList.Count, so Clear resets both of them.
        /// </summary>
        public int MessagesCount { get; set; }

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
                    // Any other message type, or a wrapped message with a different Id, never
                    // reaches ProcessMessage.
                    return message != null && message.Id == 4;
                });
        }

        protected override void ProcessMessage(IGnssMessage message)
        {
            AvList.Add(message);
            MessagesCount++;
        }

        public override void Clear()
        {
            AvList.Clear();
            MessagesCount = 0;
        }

        public byte[] GetRawMessages()
        {
            // The first byte of each body is dropped before joining, so bodies of 5 and 7 bytes
            // give a 10-byte result.
            var arrays = AvList.Select(m => m.Body.Skip(1).ToArray()).ToArray();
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
