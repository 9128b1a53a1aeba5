/*
 * Spoofing report per measurement type and slot: channel counts, noise mean and deviation, and an
 * array of peak records; IsEpoch is false.
 */
namespace DorvoTor
{
    public class SpoofSjMessage : TelnerenMessageBin
    {
        public SpoofSjMessage(string header, byte cs) : base(header, cs)
        {
        }

        public override bool IsEpoch => false;

        // Тип измерения
        public byte Usi { get; set; }
        // Слот сигнала  
        public byte Slot { get; set; }

        // Число каналов под спуфингом
        public short Num { get; set; }
        public short Spoofed { get; set; }
        public short NoiseMean { get; set; }
        public short NoiseDeviation { get; set; }
        public PeakSj[] Peaks { get; set; }

        /// <summary>
        /// Peak record holding a count, main and second peak levels and a range difference.
        /// </summary>
        public class PeakSj
        {
            public short Num { get; set; }
            public short MainPeak { get; set; }
            public short SecondPeak { get; set; }
            public int DeltaRange { get; set; }
        }
    }
}
