/*
 * Byte-sized satellite system codes for spoofing reports, with 0 meaning none and Description text
 * for display.
 */
using System.ComponentModel;

namespace DorvoTor.Enums
{
    public enum SatSystemSpoofEnum : byte
    {
        [Description("None")]
        None = 0,
        [Description("GPS")]
        GPS = 1,
        [Description("GLONASS")]
        GLO = 2,
        [Description("SBAS (WAAS, EGNOS)")]
        WAAS = 3,
        [Description("GALILEO")]
        GAL = 4,
        [Description("QZSS")]
        QZSS = 5,
        [Description("BeiDou")]
        BDS = 6,
        [Description("NavIC")]
        NavIC = 7,
        /// <summary>
        /// Value 8 is OMNI here, while SatSystem uses 8 for LBAND, so a cast between the two enums
        /// changes the meaning of this value.
        /// </summary>
        [Description("OMNI")]
        OMNI = 8,
        [Description("GLCDMA")]
        GLCDMA = 9,
    }
}
