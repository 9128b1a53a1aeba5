/*
 * Spoofing report for one signal, given by system and slot, with a count, sigma and mean byte
 * values and an array of peak records; IsEpoch is false.
 */
namespace DorvoTor
{
    public class SpoofSaMessage : TelnerenMessageBin
    {
        public SpoofSaMessage(string header, byte cs) : base(header, cs)
        {
        }

        public override bool IsEpoch => false;

        /// <summary>
        /// Система сигнала
        /// </summary>
        public byte System { get; set; }

        /// <summary>
        /// Слот сигнала
        /// </summary>
        public byte Slot { get; set; }

        public byte Nbad { get; set; }
        public byte Sigma { get; set; }
        public ushort Mean { get; set; }

        public PeaksSa[] Peaks { get; set; }

        /// <summary>
        /// One peak entry: a satellite id, a status byte and two maximum values.
        /// </summary>
        public class PeaksSa
        {
            public byte svid { get; set; }
            public byte stat { get; set; }
            public ushort max1 { get; set; }
            public ushort max2 { get; set; }
        }
    }
}
