using LocalResources.Properties;
using Utilities;

namespace Gnss.Messages
    {
    /// <summary>
    /// Various receiver message types.
    /// </summary>
    public enum MessageGroup
        {
        /// <summary>
        /// Time related messages.
        /// </summary>
        Time,

        /// <summary>
        /// Position computation related messages.
        /// </summary>
        Position_Velocity,

        /// <summary>
        /// Satellite measurements.
        /// </summary>
        Satellite_Measurements,

        /// <summary>
        /// Almanacs and ephemerides related messages.
        /// </summary>
        Almanacs_and_Ephemeris,

        /// <summary>
        /// Raw Navigation Data.
        /// </summary>
        Raw_Navigation_Data,

        /// <summary>
        /// Spectrum Data.
        /// </summary>
        Spectrum,

        /// <summary>
        /// Hardware Calibrator.
        /// </summary>
        Hardware_Calibrator,

        /// <summary>
        /// ADU Messages.
        /// </summary>
        ADU_Messages,

        /// <summary>
        /// Event markers and PPS related messages.
        /// </summary>
        Event_Marker_and_PPS,

        /// <summary>
        /// Heading and Pitch related messages.
        /// </summary>
        Heading_and_Pitch,

        /// <summary>
        /// Integrated Gyro and IMU messages.
        /// </summary>
        Integrated,

        /// <summary>
        /// Miscellaneous messages such as list of messages being generated, current receiver type etc.
        /// </summary>
        Miscellaneous,

        /// <summary>
        /// Device Data.
        /// </summary>
        Device_Data,

        /// <summary>
        /// ASCII NMEA messages.
        /// </summary>
        Text,

        /// <summary>
        /// Obsolete messages.
        /// </summary>
        Obsolete,

        /// <summary>
        /// ADU messages.
        /// </summary>
        ADU,

        /// <summary>
        /// Interactive messages.
        /// </summary>
        Interactive,

        /// <summary>
        /// GPS/SBAS Measurements.
        /// </summary>
        Msm_Gps,

        /// <summary>
        /// Glonass Measurements.
        /// </summary>
        Msm_Glo,

        /// <summary>
        /// Galileo measurements.
        /// </summary>
        Msm_Gal,

        /// <summary>
        /// QZSS measurements.
        /// </summary>
        Msm_Qzss,

        /// <summary>
        /// BeiDou measurements.
        /// </summary>
        Msm_Bds,

        /// <summary>
        /// SBAS Measurements.
        /// </summary>
        Msm_Sbas,

        /// <summary>
        /// IRNSS measurements.
        /// </summary>
        Msm_Irnss,

        /// <summary>
        /// RTK correction messages including dGPS.
        /// </summary>
        Rtk,

        /// <summary>
        /// All RTCM messages. For metadb entry only.
        /// </summary>
        All_Rtcm,

        /// <summary>
        /// All CMR messages.For metadb entry only.
        /// </summary>
        All_Cmr,

        /// <summary>
        /// All messages.For metadb entry only.
        /// </summary>
        All,

        /// <summary>
        /// All BINEX messages.For metadb entry only.
        /// </summary>
        All_Binex
        }



    /// <summary>
    /// Message protocol formats.
    /// </summary>
    public enum MessageType
        {
        /// <summary>
        /// TELNEREN protocol format.
        /// </summary>
        telneren,

        /// <summary>
        /// RTCM protocol format.
        /// </summary>
        rtcm,

        /// <summary>
        /// RTCM version 3 protocol format.
        /// </summary>
        rtcm3,

        /// <summary>
        /// CMR protocol format.
        /// </summary>
        cmr,

        /// <summary>
        /// NMEA protocol format.
        /// </summary>
        nmea,

        /// <summary>
        /// MISC protocol format.
        /// </summary>
        misc,

        /// <summary>
        /// Binex protocol format.
        /// </summary>
        binex,

        /// <summary>
        /// GBAS protocol format
        /// </summary>
        gbas
        }

    /// <summary>
    /// Ntrip client message format.
    /// </summary>
    public enum NtripMessageFormat
        {
        /// <summary>
        /// Each Ntrip format carries the text shown to the user, looked up through the Resources
        /// class; the member name itself is never shown.
        /// </summary>
        [LocalizedEnum("RTCM 2.0", NameResourceType = typeof(Resources))]
        RTCM20,

        [LocalizedEnum("RTCM 2.1", NameResourceType = typeof(Resources))]
        RTCM21,

        [LocalizedEnum("RTCM 2.3", NameResourceType = typeof(Resources))]
        RTCM23,

        /// <summary>
        /// RTCM2 stands beside RTCM20, RTCM21 and RTCM23 as a separate choice, so code that matches
        /// on version must handle it too.
        /// </summary>
        [LocalizedEnum("RTCM 2", NameResourceType = typeof(Resources))]
        RTCM2,

        /// <summary>
        /// The display text is the lookup key, so changing the string also needs a matching
        /// resource entry.
        /// </summary>
        [LocalizedEnum("RTCM 3", NameResourceType = typeof(Resources))]
        RTCM3,

        [LocalizedEnum("RTCM SAPOS", NameResourceType = typeof(Resources))]
        RTCMSapos,

        [LocalizedEnum("CMR", NameResourceType = typeof(Resources))]
        Cmr,

        [LocalizedEnum("CMR+", NameResourceType = typeof(Resources))]
        CmrPlus,

        [LocalizedEnum("SAPOS-AdV", NameResourceType = typeof(Resources))]
        SaposAdV,

        [LocalizedEnum("RTCA", NameResourceType = typeof(Resources))]
        Rtca,

        [LocalizedEnum("RAW", NameResourceType = typeof(Resources))]
        Raw,

        [LocalizedEnum("RINEX", NameResourceType = typeof(Resources))]
        Rinex,

        [LocalizedEnum("SP3", NameResourceType = typeof(Resources))]
        Sp3,

        [LocalizedEnum("BINEX", NameResourceType = typeof(Resources))]
        Binex,

        /// <summary>
        /// The trailing comma is allowed in C# and lets new formats be appended without editing
        /// this line.
        /// </summary>
        [LocalizedEnum("TELNEREN", NameResourceType = typeof(Resources))]
        Telneren,
        }
    }
