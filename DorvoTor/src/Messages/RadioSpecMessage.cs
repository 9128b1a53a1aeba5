/*
 * Carries a radio's guard frequency in hertz and its power in watts, and reports IsEpoch as false.
 */
using System;

namespace DorvoTor.Messages
{
    /* (6.6.9) Radio specification. */
    public class RadioSpecMessage: TelnerenMessageBin
    {
        public RadioSpecMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Guard frequency [units=Hz].
        public Int32 frq { get; set; }

        //Power level [units=W].
        public Int32 pwr { get; set; }
        public override bool IsEpoch => false;
    }
}
