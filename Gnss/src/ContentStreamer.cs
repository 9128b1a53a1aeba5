/*
 * Collects the text payload of wrapped messages with Id 100 from a GNSS session's raw source. Each
 * matching message has its framing bytes trimmed and is appended as a chunk, and a body of four
 * bytes or fewer ends the stream by completing the block and unlinking. Content joins the chunks
 * in arrival order, decoding each as UTF-8, and callers can await IsCompleted for the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Gnss.Greis;
using DorvoTor.Interfaces;
using Utilities;

namespace Gnss
{
    public class ContentStreamer : MessageStreamerBase
    {
        private ActionBlock<IGnssMessage> _actionBlock;

        public List<byte[]> ContentBytes { get; private set; } = new List<byte[]>();

        public string Content => string.Join("", ContentBytes.Select(b => System.Text.Encoding.UTF8.GetString(b)));

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            // Empties earlier chunks so a relinked streamer starts its content afresh.
            Clear();
            _actionBlock = new ActionBlock<IGnssMessage>(x => ProcessMessage(x));
            // The predicate admits only wrapped messages with Id 100, and PropagateCompletion lets
            // the source's completion end the block too.
            return session.TelnerenRawSource.LinkTo(_actionBlock, new DataflowLinkOptions { PropagateCompletion = true },
                x => x is WrapGnssMessage && ((WrapGnssMessage)x).Id == 100);
        }

        private void ProcessMessage(IGnssMessage message)
        {
            var wrapGnssMessage = message as WrapGnssMessage;
            if (wrapGnssMessage != null)
            {
                // A body this short carries no content, so it marks the end of the stream.
                if (wrapGnssMessage.Body.Length <= 4)
                {
                    Complete();
                    return;
                }
                // Drops two leading bytes and keeps Lenght minus four; with Lenght 10 that is
                // bytes 2 to 7, six bytes.
                var contentBytes = message.Body.Skip(2).Take(message.Lenght - 4).ToArray();
                ContentBytes.Add(contentBytes);
            }
        }

        private void Clear()
        {
            ContentBytes.Clear();
        }

        public override Task Complete()
        {
            _actionBlock.Complete();
            Unlink();

            return Task.FromResult<object>(null);
        }

        public override void Unlink()
        {
            if (IsLinked)
            {
                if (Session != null)
                    Session.UnlinkMessageBlockAsync(Linked);
                Linked.Dispose();
                Linked = null;
            }
        }

        public async Task IsCompleted()
        {
            // Returns at once if no block was ever linked.
            if (_actionBlock != null)
                await _actionBlock.Completion;
        }
    }
}
