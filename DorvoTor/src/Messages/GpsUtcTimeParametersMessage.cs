/*
 * Binary message wrapping one UtcOffs record of GPS-UTC parameters. It reports IsEpoch false,
 * overriding the base default of true.
 */
namespace DorvoTor.Messages
{
    public class GpsUtcTimeParametersMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Created with the message, so a decoder can fill its fields without allocating it first.
        /// </summary>
        public UtcOffs UtcOffs { get; set; } = new UtcOffs();

        public GpsUtcTimeParametersMessage(string header, byte cs) : base(header, cs)
        {
        }

        public override bool IsEpoch
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Plain holder of the eight parameter fields, with no range checks or conversions.
    /// </summary>
    public class UtcOffs
    {
        public double A0 { get; set; }
        public float A1 { get; set; }
        public uint Tot { get; set; }
        public ushort Wnt { get; set; }
        public byte Dtls { get; set; }
        public byte Dn { get; set; }
        public ushort Wnlsf { get; set; }
        public byte Dtlsf { get; set; }
    }
}
