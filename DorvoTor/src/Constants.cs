/*
 * Navigation-status codes (bytes 0 to 88), a lookup table from those codes to readable text,
 * per-system maximum counts, messToc values and the epoch start marker, all held as public static
 * fields on one class. A navstat byte can be compared with the Navst fields and then passed to
 * SsString for its description; for example, 16 returns the elevation-mask text. These are static
 * fields, not const, so their values are read at run time and can't be used as switch case labels.
 */
using System.Collections.Generic;

namespace DorvoTor
{
   /// <summary>
   /// Has no instance state; every member is static and is reached through the type name.
   /// </summary>
   public class Constants
    {
        /// <summary>
        /// Suplementary service in GNSS position
        /// </summary>
        public static byte NavstCA = 0;
        /// <summary>
        /// Codes 0 to 3 name the signal or combination used in the fix. Most codes from 4 to 31
        /// give the reason a satellite was left out or its data was flagged.
        /// </summary>
        public static byte NavstP1 = 1;
        public static byte NavstP2 = 2;
        public static byte NavstIonoFree = 3;
        public static byte NavstNoMeas = 4;
        public static byte NavstNoEph = 5;
        /// <summary>
        /// Per their SsString texts, codes 7 to 10 describe GLONASS-only conditions, while 11
        /// applies to GPS only.
        /// </summary>
        public static byte NavstHealthEph = 6;
        public static byte NavstHealthTime = 7;
        public static byte NavstHealthVector = 8;
        public static byte NavstHealthUnknown = 9;
        public static byte NavstHealthAlm = 10;
        public static byte NavstAlert = 11;
        /// <summary>
        /// NavstUra15, declared below, takes this same value, so both names equal 12 and share one
        /// SsString entry.
        /// </summary>
        public static byte NavstBadAccuracy = 12;

        /// <summary>
        /// Navstat Ura 15
        /// </summary>
        public static byte NavstUra15 = NavstBadAccuracy;

        /// <summary>
        /// Codes 13 and 14 are exclusions set by the user: 13 by satellite, 14 by GLONASS frequency
        /// channel number.
        /// </summary>
        public static byte NavstExcSvnum = 13;
        public static byte NavstExcFrqnum = 14;
        public static byte NavstSvUnknown = 15;
        public static byte NavstElvMask = 16;
        public static byte NavstEphemerisData = 17;
        public static byte NavstOldEph = 18;
        public static byte NavstNavSYSTEM = 19;
        /// <summary>
        /// The missing-reference-station case is split by mode: 20 covers DGPS, and 30 and 31 cover
        /// RTK.
        /// </summary>
        public static byte NavstDiffCor = 20;
        public static byte NavstGhost = 21;
        public static byte NavstRaim = 22;
        public static byte NavstSnrMask = 23;
        public static byte NavstAtmoCorr = 24;
        public static byte NavstStepDetector = 25;
        public static byte NavstDll = 26;
        public static byte NavstIonoCor = 27;
        public static byte NavstCoarseRaim = 28;
        /// <summary>
        /// Per their texts, this code (29) and NavstNoEph (5) both mean the ephemeris is missing,
        /// so a test for absent ephemeris must check both values.
        /// </summary>
        public static byte NavstEphIdx = 29;
        /// <summary>
        /// Codes 30 and 31 have identical SsString text, so only the byte value tells them apart.
        /// </summary>
        public static byte NavstRtkUnused = 30;
        public static byte NavstRtkWrong = 31;

        /// <summary>
        /// Navstat L2C 
        /// </summary>
        public static byte NavstL2C = 42;
        /// <summary>
        /// L5 and L1C sit at 45 and 46, outside the 0 to 31 block, next to L2C at 42; 43 and 44
        /// have no fields.
        /// </summary>
        public static byte NavstL5 = 45;
        public static byte NavstL1C = 46;

        /// <summary>
        /// Navstat RTK
        /// </summary>
        public static byte NavstRtkCAP1 = 50;
        /// <summary>
        /// The RTK codes run from 51 to 58 here and continue from 71 below; each names the slot or
        /// combination of slots used in RTK processing.
        /// </summary>
        public static byte NavstRtkCA = 51;
        public static byte NavstRtkP1 = 52;
        public static byte NavstRtkP2 = 53;
        public static byte NavstRtkP1P2 = 54;
        public static byte NavstRtkCaP2 = 55;
        public static byte NavstRtkL2C = 56;
        public static byte NavstRtkP1L2C = 57;
        public static byte NavstRtkCaL2C = 58;

        /// <summary>
        /// The second RTK block adds L5 and L1C combinations and skips 83, 84, 86 and 87, so the
        /// codes can't be listed by looping over a range.
        /// </summary>
        public static byte NavstRtkL5 = 71;
        public static byte NavstRtkCaL5 = 72;
        public static byte NavstRtkP1L5 = 73;
        public static byte NavstRtkP2L5 = 74;
        public static byte NavstRtkP1P2L5 = 75;
        public static byte NavstRtkCaP2L5 = 76;
        public static byte NavstRtkL2Cl5 = 77;
        public static byte NavstRtkP1L2Cl5 = 78;
        public static byte NavstRtkCaL2Cl5 = 79;
        public static byte NavstRtkL1CP1 = 80;
        public static byte NavstRtkL1C = 81;
        public static byte NavstRtkL1CL5 = 82;
        public static byte NavstRtkL1CPl2 = 85;
        public static byte NavstRtkL1CL2C = 88;

        /// <summary>
        /// Keys cover every byte from 0 to 89 without gaps, so any code in that range finds text,
        /// but the indexer throws KeyNotFoundException for 90 and above, which TryGetValue avoids.
        /// Many keys map to "Reserved". Key 63, "undefined", has no Navst field.
        /// </summary>
        public static Dictionary<byte, string> SsString = new Dictionary<byte, string>()
        {
            {0,"CA/L1 data used for position computation" },
            {1,"P/L1 data used for position computation" },
            {2,"P/L2 data used for position computation" },
            {3,"Ionosphere-free combination used for position computation" },
            {4,"Measurements are not available" },
            {5,"Ephemeris is not available, similar to 29 below" },
            {6,"Unhealthy SV {as follows from operational (=ephemeris) SV health)" },
            {7,"Time-Frequency parameters from the ephemeris data set may be wrong (GLONASS only)" },
            {8,"Initial conditions {position and velocity vectors) from the ephemeris data set may be wrong (GLONASS only)" },
            {9,"Almanac SV health indicator is not available for this satellite (GLONASS only)" },
            {10,"Unhealthy SV (as follows from the almanac SV health indicator GLONASS only)" },
            {11,"“Alert” flag (from the word “HOW”) is set (GPS only)" },
            {12,"Navigation accuracy is worse than those specified by /par/pos/SYS/ura/mask parameter" },
            {13,"This SV is excluded from position computation by the user" },
            {14,"SV with this frequency channel number is excluded from position computation by the user (GLONASS only)" },
            {15,"This SV is excluded from solution since its system number is unknown (GLONASS only)" },
            {16,"This SV has elevation lower than the specified mask angle" },
            {17,"Reserved" },
            {18,"Ephemeris data is too old" },
            {19,"This SV does not belong to the constellation the user has selected" },
            {20,"No data from reference station are available for given satellite (DGPS mode only)" },
            {21,"Ghost" },
            {22,"Wrong measurements have been detected by RAIM" },
            {23,"SNR below specified minimum level" },
            {24,"Ionospheric and/or tropospheric corrections are not available" },
            {25,"Reserved" },
            {26,"CLL is not settled" },
            {27,"Ionospheric corrections are not received from base" }, 
            {28,"Coarse code outlier has been detected" },
            {29,"Ephemeris is not available, similar to 05 above" },
            {30,"No data from reference station are available for given satellite (RTK mode only)" },
            {31,"No data from reference station are available for given satellite (RTK mode only)" },
            {32,"Reserved" }, 
            {33,"Reserved" },
            {34,"Reserved" }, 
            {35,"Reserved" }, 
            {36,"Reserved" }, 
            {37,"Reserved" }, 
            {38,"Reserved" }, 
            {39,"Reserved" }, 
            {40,"Reserved" }, 
            {41,"Reserved" }, 
            {42,"L2C data used for position computation" },
            {43,"Reserved" }, 
            {44,"Reserved" },
            {45,"L5 data used for position computation" },
            {46,"L1C data used for position computation" },
            {47,"Reserved" }, 
            {48,"Reserved" },
            {49,"Reserved" }, 
            {50,"Reserved" },
            {51,"CA/L1 slot is used in RTK processing" },
            {52,"P/L1 slot is used in RTK processing" },
            {53,"P/L2 slot is used in RTK processing" },
            {54,"P/L1 and P/L2 measurements are used in RTK processing" },
            {55,"CA/L1 and P/L2 measurements are used in RTK processing" },
            {56,"L2C slot is used in RTK processing" },
            {57,"P/L1 and L2C measurements are used in RTK processing" },
            {58,"CA/L1 and L2C measurements are used in RTK processing" },
            {59,"Reserved" }, 
            {60,"Reserved" }, 
            {61,"Reserved" }, 
            {62,"Reserved" }, 
            {63,"Satellite navigation status is undefined" }, 
            {64,"Reserved" }, 
            {65,"Reserved" }, 
            {66,"Reserved" }, 
            {67,"Reserved" }, 
            {68,"Reserved" }, 
            {69,"Reserved" }, 
            {70,"Reserved" }, 
            {71,"L5 slot is used in RTK processing" }, 
            {72,"CA/L1 and L5 slots are used in RTK processing" }, 
            {73,"P/L1 and L5 slots are used in RTK processing" }, 
            {74,"P/L2 and L5 slot are used in RTK processing" }, 
            {75,"P/L1, P/L2, and L5 slots are used in RTK processing" }, 
            {76,"CA/L1, P/L2, and L5 slots are used in RTK processing" }, 
            {77,"L2C and L5 slots are in RTK processing" }, 
            {78,"P/L1, L2C, and L5 slots are used in RTK processing" }, 
            {79,"C/A L1, L2C, and L5 slots are used in RTK processing" }, 
            {80,"L1C and P1 slots are used in RTK processing" }, 
            {81,"L1C slot is used in RTK processing" }, 
            {82,"L1C and L5 slots are used in RTK processing" }, 
            {83,"Reserved" }, 
            {84,"Reserved" }, 
            {85,"L1C and P2 slots are used in RTK processing" }, 
            {86,"Reserved" }, 
            {87,"Reserved" }, 
            {88,"L1C and L2C slots are used in RTK processing" }, 
            {89,"Reserved" }

        };

        /// <summary>
        /// Number of Mesurements in r32
        /// </summary>
        public static int MaxGps = 16;
        /// <summary>
        /// Together with MaxGps these maxima add up to 55 (16+12+6+2+10+5+4).
        /// </summary>
        public static int MaxGlo = 12;
        public static int MaxSbas = 6;
        public static int MaxQzss = 2;
        public static int MaxBeidou = 10;
        public static int MaxGal = 5;
        public static int MaxIrnss = 4;

        /// <summary>
        ///  messToc definition
        /// </summary>
        public static int RTCM31005 = 19;
        public static int RTCM31006 = 21;
        public static int RTCM31007 = 36;
        public static int RTCM31008 = 68;

        /// <summary>
        /// messToc definition
        /// </summary>
        public static int SystemParameters = 2;
        public static int GpsEph = 61;
        public static int GloEph = 45;
        public static int StringPar = 32;
        public static int GpsSig = 5;
        public static int GloSig = 4;
        public static int SbasSig = 2;
        public static int QzssSig = 5;
        public static int BeidouSig = 3;
        public static int GalSig = 4;
        public static int IrnssSig = 1;

        /// <summary>
        /// Record Epoch Start mark
        /// </summary>
        public static string EpochStart = "~~";
    }
}
