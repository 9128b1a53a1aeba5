namespace DorvoTor
{
    /// <summary>
    /// Extended satellite index. For system code 2 the second byte is a signed frequency number and
    /// SatNum is 0; otherwise it is the satellite number and Freq is 0.
    /// </summary>
    public struct Esi
    {
        private byte _sys;
        private byte _prn;

        public Esi(byte sys, byte prn)
        {
            _sys = sys;
            _prn = prn;
        }

        public byte SatNum => _sys == 2 ? (byte)0x00 : _prn;

        /// <summary>
        /// Reinterpreting as sbyte makes 0xFE give -2.
        /// </summary>
        public short Freq => _sys == 2 ? (sbyte)_prn : (short)0;

        public SatSystem System => (SatSystem)_sys;
    }

    public class ExSatIndMessage : TelnerenMessageBin
    {
        public ExSatIndMessage(string header, byte cs) : base(header, cs) { }
        public Esi[] ESi { get; set; }
    }
}
