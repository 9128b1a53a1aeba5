/*
 * Attitude angles with their RMS errors, a time tag, flags and a raw solution byte array; IsEpoch
 * is false.
 */
using System.Linq;
using NetInterfaces;

namespace DorvoTor
{
    public class RotAngelMessage : TelnerenMessageBin
    {
        public RotAngelMessage(string header, byte cs) : base(header, cs) { }
        public uint Time { get; set; }
        public float Pitch { get; set; }
        public float Roll { get; set; }
        public float Heading { get; set; }
        public float PitchRms { get; set; }
        public float RollhRms { get; set; }
        public float HeadingRms { get; set; }
        public byte[] Sol { get; set; }
        public byte Flags { get; set; }
        public override bool IsEpoch => false;
        /// <summary>
        /// Casts each Sol byte to SolutionType in order; Sol must be set first, since Select on a
        /// null array throws ArgumentNullException.
        /// </summary>
        public SolutionType[] Solutions => Sol.Select(s => (SolutionType) s).ToArray();
    }
}
