namespace DorvoTor
{
    /// <summary>
    /// Time parameters; UtcOffs is created up front, so it is never null unless replaced.
    /// </summary>
    public class GpsUtcTimeParametersMessage : TelnerenMessageBin
    {
        public GpsUtcTimeParametersMessage(string header, byte cs) : base(header, cs) { }
        public UtcOffs UtcOffs { get; set; } = new UtcOffs();

        /// <summary>
        /// Parameter data, not counted as an epoch message.
        /// </summary>
        public override bool IsEpoch => false;
    }

    /// <summary>
    /// Offset terms between the time scale and UTC, including leap second fields.
    /// </summary>
    public class UtcOffs
    {
        /// <summary>
        /// A0, с
        /// </summary>
        public double A0 { get; set; }

        /// <summary>
        /// A1, с/с
        /// </summary>
        public float A1 { get; set; }

        /// <summary>
        /// RefTime, с
        /// </summary>
        public uint Tot { get; set; }

        /// <summary>
        /// UtcWno, нед
        /// </summary>
        public ushort Wnt { get; set; }

        /// <summary>
        /// DeltaTls, с
        /// </summary>
        public byte Dtls { get; set; }

        /// <summary>
        /// DeltaTlsn, с
        /// </summary>
        public byte Dn { get; set; }

        /// <summary>
        /// WnLsf, нед
        /// </summary>
        public ushort Wnlsf { get; set; }

        /// <summary>
        /// DeltaTlsF, с
        /// </summary>
        public byte Dtlsf { get; set; }
    }
}
