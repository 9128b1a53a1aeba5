namespace DorvoTor.Enums
{
    // (4.19.3/4.20.3/4.21.3/4.22.3/4.23.3/4.26.3/4.24.0.6/4.25.0.9/4.27.0.11/4.11.3) ETM_Type enumeration.
    public enum RawGnssType
    {
        /// <summary>
        /// Type tags for raw GNSS messages; the numbers run from 0 in the order listed, so adding
        /// or moving a member renumbers the ones after it.
        /// </summary>
        ReEr,

        RawMess,

        WrapMes,

        Nmea,

        PmMess,

        JpMess,

        MfMess,

        NonStdMess,

        /// <summary>
        /// Names the Gnss chunk handler and session use: replies (RE/ER) and wrapped (&gt;&gt;) epoch
        /// messages.
        /// </summary>
        Reply = ReEr,
        TYMGNSS = ReEr,
        Epochs = WrapMes,
        RTK = WrapMes
    }
}
