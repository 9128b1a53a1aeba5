/*
 * Starts and stops an NMEA stream on a receiver model. SetRcModel must come first, because both
 * start and stop dereference _receiver. Stopping disables the messages before completing the
 * streamer.
 */
using Gnss.Greis;
using System;
using System.Threading.Tasks;

namespace Gnss.Nmea {
    public class MeteoProcessor {
        IRcModel _receiver;
        public void SetRcModel(IRcModel receiver) {
            _receiver = receiver;
        }
        /// <summary>
        /// Em holds the stream command and Dm the NmeaDm command, both passed along with this
        /// streamer.
        /// </summary>
        public NmeaStreamer MessageStream { get; } = new NmeaStreamer {
            Em = new IGreisCommand[] { GreisParamUtilities.NmeaStream },
            Dm = new IGreisCommand[] { GreisParamUtilities.NmeaDm },
        };

        public async Task StartNonEpochStream() {
            await _receiver.OrderMessages(MessageStream); 
        }

        public async Task StopNonEpochStream() {
            await _receiver.DisableMessages(MessageStream);
            await MessageStream.Complete();
        }
    }
}
