namespace DorvoTor
{
    /// <summary>
    /// Clock drift and its standard deviation.
    /// </summary>
    public class DerivTimeOffsetMessage : TelnerenMessageBin
    {
        public DerivTimeOffsetMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// Val of time drift, sec/msec
        /// </summary>
        public float Val { get; set; }

        /// <summary>
        /// STD of time drift, sec/msec
        /// </summary>
        public float SVal { get; set; }
    }
}
