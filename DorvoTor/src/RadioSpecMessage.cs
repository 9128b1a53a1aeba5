/*
 * Binary message with one frequency and power pair; it reports IsEpoch false, unlike the base
 * default.
 */
namespace DorvoTor
{
    public class RadioSpecMessage : TelnerenMessageBin
    {
        public RadioSpecMessage(string header, byte cs) : base(header, cs)
        {
        }

        public int frq { get; set; }
        public int pwr { get; set; }

        public override bool IsEpoch => false;
    }
}
