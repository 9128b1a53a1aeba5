using System.ComponentModel;

namespace DorvoTor.Enums
{
    /// <summary>
    /// The numbers are system codes; MapIndToSys returns UNKN_0 and UNKN_255 for indexes 0 and 255.
    /// </summary>
    public enum SatSystem
    {
        // Names other parts use (NAVSTAR, GLONASS and BEIDOU stand at the end). Where each alias
        // stands keeps ToString() on the original name.
        GALILEO = GAL,
        L_BAND = LBAND,
        [Description("GPS")]
        GPS = 1,
        [Description("GLONASS")]
        GLO = 2,
        [Description("SBAS (WAAS, EGNOS)")]
        SBAS = 3,
        [Description("GALILEO")]
        GAL = 4,
        [Description("QZSS")]
        QZSS = 5,
        [Description("BeiDou")]
        BDS = 6,
        [Description("NavIC")]
        NavIC = 7,
        [Description("INMARSAT")]
        LBAND = 8,
        [Description("GLCDMA")]
        GLCDMA = 9,
        /// <summary>
        /// Result of MapIndToSys for index 0.
        /// </summary>
        [Description("UNKNWN_0")]
        UNKN_0 = 0,
        [Description("UNKNWN_255")]
        UNKN_255 = 255,
        NAVSTAR = GPS,
        GLONASS = GLO,
        BEIDOU = BDS
    }
}
