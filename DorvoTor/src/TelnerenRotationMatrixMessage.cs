/*
 * Two attitude messages, each with a time tag, four Q terms, RMS and solution-byte arrays and a
 * flag byte. RotationMatrixVectorsMessage adds the float arrays Bl0 to Bl2 but has no Solutions
 * mapping.
 */
using System.Linq;
using NetInterfaces;

namespace DorvoTor
{
    public class RotationMatrixMessage : TelnerenMessageBin
    {
        public RotationMatrixMessage(string header, byte cs) : base(header, cs) { }
        public uint Time { get; set; }
        public float Q00 { get; set; }
        public float Q01 { get; set; }
        public float Q02 { get; set; }
        public float Q12 { get; set; }
        public float[] Rms { get; set; }
        public byte[] Sol { get; set; }
        public byte Flag { get; set; }
        /// <summary>
        /// Casts each Sol byte to SolutionType in order; Sol must be assigned before reading, since
        /// Select on null throws ArgumentNullException.
        /// </summary>
        public SolutionType[] Solutions => Sol.Select(s=>(SolutionType)s).ToArray();
    }

    public class RotationMatrixVectorsMessage : TelnerenMessageBin
    {
        public RotationMatrixVectorsMessage(string header, byte cs) : base(header, cs) { }
        public uint Time { get; set; }
        public float Q00 { get; set; }
        public float Q01 { get; set; }
        public float Q02 { get; set; }
        public float Q12 { get; set; }
        public float[] Rms { get; set; }
        public byte[] Sol { get; set; }
        public byte Flag { get; set; }

        public float[] Bl0 { get; set; }
        public float[] Bl1 { get; set; }
        public float[] Bl2 { get; set; }
    }
}
