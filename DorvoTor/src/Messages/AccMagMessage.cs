/*
 * Holds one decoded binary record: a uint Time, acceleration and induction float arrays, a single
 * Magnitude, a Temperature and a Calibrated byte. The arrays stay null until something assigns
 * them.
 */
namespace DorvoTor.Messages
{
    public class AccMagMessage : TelnerenMessageBin
    {
        public AccMagMessage(string header, byte cs) : base(header, cs)
        {
        }
        public uint Time { get; set; }
        public float[] Accelerations { get; set; }
        public float[] Induction { get; set; }
        public float Magnitude { get; set; }
        public float Temperature { get; set; }
        public byte Calibrated { get; set; }

    }
}
