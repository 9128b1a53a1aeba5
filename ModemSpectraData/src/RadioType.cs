/*
 * Radio categories that ModemSpectrumParams.Type assigns from a modem Id.
 */
namespace ModemSpectraData
{
    public enum RadioType
    {
        Fh,
        Uhf,
        Beacon
    }
}
