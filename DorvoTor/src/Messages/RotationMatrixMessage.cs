using DorvoTor.Enums;
using System.Linq;

namespace DorvoTor.Messages
{
    /* (5.1.8) Rotation matrix Message */
    public class RotationMatrixMessage: TelnerenMessageBin
    {
        public RotationMatrixMessage(string header, byte cs) : base(header, cs)
        {
        }

        // GNSS data time [units=ms]
        public uint Time { get; set; }

        // Q00 element of rotation matrix
        public float Q00 { get; set; }

        // Q01 element of rotation matrix
        public float Q01 { get; set; }

        // Q02 element of rotation matrix
        public float Q02 { get; set; }

        // Q12 element of rotation matrix
        public float Q12 { get; set; }

        // Accuracy [units=deg]
        public float[] Rms { get; set; }

        // Solution type [bitmask={No_Solution = 0x2, RTK_Float = 0x3, RTK_Fixed = 0x4} default(NoSolution)]
        public byte[] Sol { get; set; }

        /// <summary>
        /// Each raw byte is cast directly to SolutionType, one entry per Sol byte.
        /// </summary>
        public SolutionType[] Solutions => this.Sol.Select((s)  => (SolutionType)s).ToArray();

        // Information flags about included data: bit 0 - GNSS data is valid, bit 1 - 0 stand-alone, 1 GNSS INS
        public byte Flag { get; set; }
        /// <summary>
        /// Bit 0 of Flag: 1 means the GNSS data is valid.
        /// </summary>
        public int DataValidBit => (this.Flag >> 0) & 0x1;
    }
}
