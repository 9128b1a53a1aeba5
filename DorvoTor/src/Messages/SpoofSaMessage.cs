using System;

namespace DorvoTor.Messages
{
    // (6.17.12) GLONASS L3OC signals spoofing detection output message [status per satellite].
    public class SpoofSaMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Per-satellite spoofing results are filled in by the decoder after construction.
        /// </summary>
        public SpoofSaMessage(String header, Byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Spoofing reports are not measurement epochs.
        /// </summary>
        public override bool IsEpoch => false;

        // Spoof system [bitmask={None = 0x1, GPS = 0x2, GLO = 0x4, WAAS = 0x8, GAL = 0x10, QZSS = 0x20, BDS = 0x40, NavIC = 0x80, OMNI = 0xff}]
        public Byte System { get; set; }

        // Spoof signal [bitmask={CA = 0x1, P1 = 0x2, P2 = 0x4, CL2 = 0x8, L5 = 0x10, L1C = 0x20}]
        public Byte Slot { get; set; }

        // Bitmask fo spoofed signals [fixed_size=1..32 format=%d]
        public Byte Nbad { get; set; }

        // Noise std coded [units=2pow[pow2=(CodeRange(0.001))]
        public Byte Sigma { get; set; }

        // Noise mean coded [units=2pow[pow2=(CodeRange(0.001))]
        public UInt16 Mean { get; set; }

        // SA peaks for each potential spoofed signals
        public PeaksSa[] Peaks { get; set; }

        /// <summary>
        /// One detection record per satellite.
        /// </summary>
        public class PeaksSa
        {
            // Satellite svid
            public Byte svid { get; set; }

            // Satellite detection status [bitmask={Not_Spoofed = 0x1, Spoofed = 0x2}]
            public Byte stat { get; set; }

            // Maximum SA[n]+N[n] across selected signals [units=2pow[pow2=(CodeRange(0.001))]
            public UInt16 max1 { get; set; }

            // Second maximum SA[n'] across other signals[units=2pow[pow2=(CodeRange(0.001))]
            public UInt16 max2 { get; set; }
        }
    }
}
