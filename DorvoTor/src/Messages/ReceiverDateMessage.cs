using DorvoTor.Enums;
using System;

namespace DorvoTor.Messages
{
    // (1.4.2.5) Receiver Date Message
    public class ReceiverDateMessage : TelnerenMessageBin
    {
        public ReceiverDateMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Year number
        public UInt16 Year { get; set; }

        // Month number
        public Byte Month { get; set; }

        // Day number
        public Byte Day { get; set; }

        // Current time base (see 6.2.2 (6.2.3) base enumeration)
        public Byte Base { get; set; }

        /// <summary>
        /// Reinterprets the raw byte as BaseTime; values above 3 give an unnamed enum value and
        /// print as a number.
        /// </summary>
        public BaseTime BaseTime => (BaseTime)this.Base;
        public override string ToString()
        {
            // Prints the date with colons and no zero padding, e.g. 2024, 3, 5 with base 0 gives
            // "2024:3:5 (GPS)".
            return string.Format("{0}:{1}:{2} ({3})", Year, Month, Day, BaseTime);
        }
    }
}
