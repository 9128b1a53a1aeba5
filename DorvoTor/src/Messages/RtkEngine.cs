using DorvoTor.Interfaces;
using System;

namespace DorvoTor.Messages
{
    /// <summary>
    /// Value type, so copies taken from a message are independent and changing one does not change
    /// the others.
    /// </summary>
    public struct RtkEngine : IRtkEngine
    {
        // Output statistics validity flag [bitmask={0=no valid, 1=valid} default(1)]
        public Byte Valid { get; set; }

        // Current processor status.
        // bin0 - sol available, bin1 - under reset, bin2 - wait for reset, bin[5:3] - op. mode, bin[7:6] - kal state
        public Byte Status { get; set; }

        // Satellites for calculation GPS
        public Byte NgGps { get; set; }

        // Satellites for calculation GLONASS
        public Byte NGlo { get; set; }

        // Satellites for calculation Galilaio
        public Byte NGal { get; set; }

        // Satellites for calculation Qzss
        public Byte NQzss { get; set; }

        // Epochs since reset [units=0.1s]
        public UInt32 EpochsSinceReset { get; set; }

        // The total weight of ambiguities [units=0.001deg]
        public UInt32 NWeight { get; set; }

        // The progress of the initialization [units=pct format=%0.1f]
        public Single Progress { get; set; }

        // The standard error of the output kalman filter state [units=pct]
        public Single Rms { get; set; }

        // Reason of last filter reset [bitmask={T_NO_RESET = 0, T_BAD_H_RMS = 1, T_L1L2_CP = 2, T_L1CL2C_CP = 3, T_L1CP1_CP = 4, T_BAD_H_RMSSH = 5, T_L5_CP = 6, T_BASE_COORD_UPDATE = 7, T_CP1CL2C_CP = 8, T_CORRECTION_CP = 9, T_BAD_GNSS_NAV = 10, T_WEAKRECT_CP = 11, T_USER_RESET = 12}] default(NoReset)]
        public Byte ResetReason { get; set; }

        // Satellites for calculation SBAS
        public Byte NSbas { get; set; }

        // Satellites for calculation Beidou
        public Byte NBds { get; set; }

        // Satellites for calculation IRNSS
        public Byte NIrnss { get; set; }
        /// <summary>
        /// Total satellites over all seven systems. Byte operands are widened to Int32, so 7 × 255
        /// = 1785 cannot overflow.
        /// </summary>
        public Int32 AllSats => this.NgGps + this.NGlo + this.NGal + this.NQzss + this.NSbas + this.NBds + this.NIrnss;
    }
}
