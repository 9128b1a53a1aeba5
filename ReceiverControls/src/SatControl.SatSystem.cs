using System.ComponentModel;

namespace ReceiverControls
{
    public partial class SatControl
    {
        /// <summary>
        /// Satellite groups offered by the sky plot filter. QZSS is split by the system whose
        /// signals it sends; NotValid is never offered.
        /// </summary>
        public enum SatSystem
        {
            [Description("GPS")]
            Gps,
            [Description("GLONASS")]
            Glonass,
            [Description("Galileo")]
            Galileo,
            [Description("QZSS (GPS)")]
            QzssGps,
            [Description("QZSS (BeiDou)")]
            QzssBeid,
            [Description("BeiDou")]
            Beidou,
            [Description("SBAS")]
            Sbas,
            [Description("NavIC")]
            Irnss,
            [Description("Not tracking")]
            NotTracking,
            [Description("Not valid")]
            NotValid,
            [Description("Unknown")]
            Unknown
        }
    }
}
