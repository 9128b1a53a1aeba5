using System;

namespace DorvoTor.Interfaces
{
    //  RtkEngine interface for attach different parts of message
    public interface IRtkEngine
    {
        // Output statistics validity flag [bitmask={0=no valid, 1=valid} default(1)]
        byte Valid { get; }

        // Current processor status.
        // bin0 - sol available, bin1 - under reset, bin2 - wait for reset, bin[5:3] - op. mode, bin[7:6] - kal state
        byte Status { get; }

        // Satellites for calculation GPS
        byte NgGps { get; }

        // Satellites for calculation GLONASS
        byte NGlo { get; }

        // Satellites for calculation Galilaio
        byte NGal { get; }

        // Satellites for calculation Qzss
        byte NQzss { get; }

        // Epochs since reset
        UInt32 EpochsSinceReset { get; }

        // The total weight of ambiguities
        UInt32 NWeight { get; }

        // The progress of the initialization
        Single Progress { get; }

        // The standard error of the output kalman filter state
        Single Rms { get; }

        // Reason of last filter reset
        Byte ResetReason { get; }

        // Satellites for calculation SBAS
        byte NSbas { get; }

        // Satellites for calculation Beidou
        byte NBds { get; }

        // Satellites for calculation IRNSS
        byte NIrnss { get; }
    }
}
