using System;

namespace DorvoTor.Messages
{
    // (6.0.11) Opaque element data message
    public class SeTelnerenMessage : TelnerenMessageBin
    {
        /// <summary>
        /// The payload is not parsed and is kept as raw bytes in OpaqueData.
        /// </summary>
        public SeTelnerenMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Element data opaque bits
        public Byte[] OpaqueData { get; set; }
    }
}
