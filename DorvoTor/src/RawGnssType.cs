/*
 * Names the categories that a raw receiver data item can be tagged with.
 */
namespace DorvoTor
{
    public enum RawGnssType
    {
        ReEr,
        RawMess,
        WrapMes,
        Nmea,
        PmMess,
        JpMess,
        MfMess,
        NonStdMess
    }
}
