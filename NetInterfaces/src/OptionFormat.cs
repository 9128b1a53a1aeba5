/*
 * Names the formats an option value can take; members are numbered 0 to 7 in declaration order.
 */
namespace NetInterfaces
{
    public enum OptionFormat
    {
        YesNo,
        NoZero,
        Mem,
        AsIs,
        Octo,
        Dist,
        Mask,
        Lat
    }
}
