using System;

namespace DorvoTor.Messages
{
    // (6.17.14) GLONASS L3OC signals spoofing detection output message [status per satellite].
    public class SpoofSjMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Per-satellite peaks are filled in by the decoder after construction.
        /// </summary>
        public SpoofSjMessage(String header, Byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Spoofing reports are not measurement epochs.
        /// </summary>
        public override bool IsEpoch => false;

        // Spoof system [bitmask={None = 0x1, GPS = 0x2, GLO = 0x4, WAAS = 0x8, GAL = 0x10, QZSS = 0x20, BDS = 0x40, NavIC = 0x80, OMNI = 0xff}]
        // Must be Omni(255)
        public Byte Usi { get; set; }

        // Spoof signal [bitmask={CA = 0x1, P1 = 0x2, P2 = 0x4, CL2 = 0x8, L5 = 0x10, L1C = 0x20}]
        public Byte Slot { get; set; }

        // Number of spoofed signals
        // [fixed_size=0..59845 format=%d]
        public Int16 Num { get; set; }

        // Bitmask fo spoofed signals
        // [fixed_size=0..59845 format=%d]
        public Int16 Spoofed { get; set; }

        // Averaged noise mean
        // [units=2pow[pow2=(CodeRange(0.001))] format=%u]
        public Int16 NoiseMean { get; set; }
       
        // Averaged noise stddev        
        // [units=2pow[pow2=(CodeRange(0.001))] format=%u]
        public Int16 NoiseDeviation { get; set; }

        /// <summary>
        /// Peak records, one per satellite.
        /// </summary>
        public PeakSj[] Peaks { get; set; }

        /// <summary>
        /// One detection record per satellite.
        /// </summary>
        public class PeakSj
        {
            // Satellite svid
            // [fixed_size=0..37839 format=%d]
            public Int16 Num { get; set; }

            // Maximum value of JS, max_SJ[i] 
            // [format=%u]
            public Int16 MainPeak { get; set; }

            // Second maximum value of JS, (2nd max_SJ[i]) 
            // [format=%u]
            public Int16 SecondPeak { get; set; }

            // delta SJ[i] delta, value of SJ[i]
            // [format=%u]
            public Int32 DeltaRange { get; set; }
        }
    }
}
