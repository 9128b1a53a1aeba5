using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor;
using DorvoTor.Interfaces;
using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// NMEA sentences the receiver wraps on channel 60 (GreisParamUtilities.NmeaStream); the
    /// newest sentence whose checksum is right is LastSentence.
    /// </summary>
    public class NmeaStreamer : MessageStreamerBase
    {
        private const byte NmeaWrapId = 60;

        private ActionBlock<IGnssMessage> _actionBlock;
        private NmeaMessage _lastSentence;

        public NmeaMessage LastSentence
        {
            get => _lastSentence;
            private set
            {
                _lastSentence = value;
                RaisePropertyChanged(nameof(LastSentence));
            }
        }

        protected override IDisposable LinkBlock(IGnssSession session)
        {
            _actionBlock = new ActionBlock<IGnssMessage>(x => ProcessMessage(x));
            return session.TelnerenRawSource.LinkTo(_actionBlock, new DataflowLinkOptions { PropagateCompletion = true },
                x => x is WrapGnssMessage wrap && wrap.Id == NmeaWrapId);
        }

        private void ProcessMessage(IGnssMessage message)
        {
            var sentence = message.GetWrappedNmeaMessage();
            if (sentence?.Text == null) return;
            sentence.Text = sentence.Text.Trim();
            if (NmeaMessage.ValidateNmeaText(sentence.Text)) LastSentence = sentence;
        }

        public override async Task Complete()
        {
            Unlink();
            await CompleteBlock(_actionBlock);
        }
    }
}
