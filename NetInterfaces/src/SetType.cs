/*
 * Enumerates the selectable message sets. Each member's LocalizedEnum label lists the messages the
 * set contains. Values are implicit and run from 0 in declaration order, so inserting or
 * reordering members renumbers every later one.
 */
using Utilities;

namespace NetInterfaces
{
    public enum SetType
    {

        [LocalizedEnum("None")]
        none,

        [LocalizedEnum("1,31,3(10)")]
        dgps_rtcm_1_31_3,

        [LocalizedEnum("9,34,3(10)")]
        dgps_rtcm_9_34_3,

        [LocalizedEnum("41,3(10)")]
        dgps_rtcm_41_3,

        [LocalizedEnum("18,19,22(10),3(10)")]
        rtk_rtcm_18_19_22_3,

        [LocalizedEnum("20,21,22(10),3(10)")]
        rtk_rtcm_20_21_22_3,

        [LocalizedEnum("18,19,23(10),24(10)")]
        rtk_rtcm_18_19_23_24,

        [LocalizedEnum("20,21,23(10),24(10)")]
        rtk_rtcm_20_21_23_24,

        [LocalizedEnum("1003,1006(10),1008(10),1033(10)")]
        rtk_rtcm3_GDmin,

        /// <summary>
        /// Differs from rtk_rtcm3_GDmin only in leading with 1004 in place of 1003.
        /// </summary>
        [LocalizedEnum("1004,1006(10),1008(10),1033(10)")]
        rtk_rtcm3_GDmax,

        [LocalizedEnum("1003,1011,1006(10),1008(10),1033(10)")]
        rtk_rtcm3_GGDmin,

        /// <summary>
        /// Pairs with rtk_rtcm3_GGDmin as 1004,1012 against 1003,1011.
        /// </summary>
        [LocalizedEnum("1004,1012,1006(10),1008(10),1033(10)")]
        rtk_rtcm3_GGDmax,

        /// <summary>
        /// Equals rtk_rtcm3_GGDmax plus 1019 and 1020.
        /// </summary>
        [LocalizedEnum("1004,1012,1019,1020,1006(10),1008(10),1033(10)")]
        rtk_rtcm3_GGDmax_EPH,

        [LocalizedEnum("1003,1011,1005(10),1007(10),1033(10)")]
        rtk_rtcm3_0,

        [LocalizedEnum("10,0,1(10)")]
        rtk_cmr_10_0_1,

        [LocalizedEnum("10,0,9(10)")]
        rtk_cmr_10_0_9,

        /// <summary>
        /// The TELNEREN sets list message identifiers instead of message numbers.
        /// </summary>
        [LocalizedEnum("RT,GT,NT,SX,SI,rc,cp,2r,2p,BI,ET")]
        rtk_telneren_min,

        /// <summary>
        /// Extends rtk_telneren_min by DC, EC, D2 and E2, keeping the other identifiers in the same
        /// order.
        /// </summary>
        [LocalizedEnum("RT,GT,NT,SX,SI,rc,cp,DC,EC,2r,2p,D2,E2,BI,ET")]
        rtk_telneren_max,

        [LocalizedEnum("1074,1084,1094,1104,1114,1124,1006(10),1008(10),1033(10),1230(10)")]
        rtk_rtcm3_all_sys,

        [LocalizedEnum("1073,1083,1093,1103,1113,1123,1006(10),1008(10)")]
        rtk_rtcm3_short,

        [LocalizedEnum("1074,1084,1006(10),1008(10)")]
        rtk_rtcm3_gps_glo,

        [LocalizedEnum("1074,1084,1094,1124,1006(10),1008(10)")]
        rtk_rtcm3_gps_glo_bds_gal,

        [LocalizedEnum("GGA")]
        nmea_gga,

        /// <summary>
        /// Aliases none, so both names share value 0 and the same "None" label, and ToString on 0
        /// cannot tell which name was used.
        /// </summary>
        [LocalizedEnum("None")]
        None = none
        
    }

}
