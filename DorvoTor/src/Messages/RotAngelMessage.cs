using DorvoTor.Enums;
using System;
using System.Linq;
namespace DorvoTor.Messages
{
    // (3.1.1.17) Rotation angles between frames Message
    public class RotAngelMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Raw INS error mask; ErrorList expands it into separate error_flags_e entries.
        /// </summary>
        public ushort InsErrors;

        public RotAngelMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // GNSS data time [units=ms]
        public UInt32 Time { get; set; }

        // Pitch angle [units=deg]
        public Single Pitch { get; set; }

        // Roll angle [units=deg]
        public Single Roll { get; set; }

        // Heading angle [units=deg]
        public Single Heading { get; set; }

        // Pitch angle RMS [units=deg]
        public Single PitchRms { get; set; }

        // Roll angle RMS [units=deg]
        public Single RollhRms { get; set; }

        // Heading angle RMS [units=deg]
        public Single HeadingRms { get; set; }

        // Solution type [bitmask={No_Solution = 0x2, RTK_Float = 0x3, RTK_Fixed = 0x4} default(NoSolution)]
        public Byte[] Sol { get; set; }

        /// <summary>
        /// Returns null when Sol is null; each byte is cast directly, so 2, 3 and 4 map to
        /// code_diff, rtk_float and rtk_fixed by number.
        /// </summary>
        public SolutionType[] Solutions => Sol?.Select(s => (SolutionType)s).ToArray();

        // Mask of error conditions [bitmask={ERR_NO_IMU_MEAS = 0x1, ERR_NO_GNSS_MEAS = 0x2, ERR_NO_GNSS_POS = 0x4, ERR_NO_GNSS_VEL = 0x8, ERR_NO_INIT = 0x10, ERR_NO_CONVERGENCE = 0x20, ERR_NO_STATIC_ALIGN = 0x200}]
        public error_flags_e[] ErrorList => GnssMsgDecoder.GetErrorList(this.InsErrors);

        // Information flags about included data: bit 0 - GNSS data is valid, bit 1 - 0 stand-alone, 1 GNSS INS
        public Byte Flags { get; set; }

        /// <summary>
        /// 1 when the GNSS data is valid, else 0.
        /// </summary>
        public int DataValidBit => (this.Flags >> 0) & 0x1;

        /// <summary>
        /// 0 for a stand-alone solution, 1 for GNSS with INS.
        /// </summary>
        public int GnssInsBit => (this.Flags >> 1) & 0x1;

        /// <summary>
        /// Attitude output is not treated as an epoch message.
        /// </summary>
        public override bool IsEpoch => false;
    }
}
