using System;
using System.Collections.Generic;

namespace DorvoTor.Messages
{
    // (6.0.8) Signal usage message
    public class SuMessage : TelnerenMessageBin
    {
        /// <summary>
        /// The list starts empty rather than null.
        /// </summary>
        public SuMessage(String header, Byte cs) : base(header, cs)
        {
            // The setter is private, so callers add to this list but cannot replace it.
            this.Rtks = new List<Byte[,]>();
        }

        // Rtks
        public List<Byte[,]> Rtks { get;  private set;} // 64 x 32 x 1 [ 0 - no, 1 - Trk, 2 – Nav ]
    }
}
