/*
 * Names the four time bases, 0 to 3, that a receiver date message casts its raw byte to, each with
 * a localized display key.
 */
using Utilities;

namespace DorvoTor.Enums
{
    // (1.4.2.5.1) Base of the radio communication time enumeration
    public enum BaseTime
    {
        [LocalizedEnumAttribute("GPS")]
        GPS = 0,

        [LocalizedEnumAttribute("UTC_USNO")]
        UTC_USNO = 1,

        [LocalizedEnumAttribute("GLONASS")]
        GLONASS = 2,

        [LocalizedEnumAttribute("UTC_SU")]
        UTC_SU = 3
    }
}
