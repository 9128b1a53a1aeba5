/*
 * Holds receiver time of day in milliseconds and formats it as a TimeSpan string.
 */
using System;

namespace DorvoTor.Messages
{
    // (1.4.2.4) Receiver Time Message
    public class ReceiverTimeMessage : TelnerenMessageBin
    {
        public ReceiverTimeMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Received time value [units=ms]
        public UInt32 Tod { get; set; }

        /// <summary>
        /// Example: Tod 3723500 formats as 01:02:03.5000000.
        /// </summary>
        public String Time => TimeSpan.FromMilliseconds(this.Tod).ToString();
    }
}
