/*
 * Lists signal types as mostly implicitly numbered members. A few carry localized display keys,
 * such as C/A and B1-1, and the aliases at the end share NA's value.
 */
using Utilities;

namespace DorvoTor.Enums
{
    /// <summary>
    /// GPSinteg(5.51.6/5.54.16.5/5.54.21.5/5.42.3/5.45.4.3/5.57.4.2/5.60.3/5.69.3/5.75.0.24)/CfgInteg(6.14.17/6.14.18) SignalType
    /// </summary>
    public enum Signal
    {
        [LocalizedEnumAttribute("C/A")]
        CA = 0,

        [LocalizedEnumAttribute("CA/L1")]
        CAL1,

        [LocalizedEnumAttribute("CA/L2")]
        CAL2,

        /// <summary>
        /// Members without an explicit value count up from CA = 0, so inserting or reordering any
        /// member shifts the number of every later one.
        /// </summary>
        P1,

        P2,

        L1,

        SAIF,

        LEX,

        L2C,

        L3,

        L5,

        L1C,

        E1,

        E5,

        E5B,

        E6,

        E5A,

        [LocalizedEnumAttribute("B1-1")]
        B11,

        [LocalizedEnumAttribute("B1-2")]
        B12,

        [LocalizedEnumAttribute("B2(B)")]
        B2,

        B3,

        B5A,

        B1C,

        L1S,

        ABOC,

        B2A,

        B1,

        L6,

        LB,

        S,

        NA,

        L2,

        L1PD,

        L2PD,

        /// <summary>
        /// Other names the callers use for NA, the "no signal" value.
        /// </summary>
        NoData = NA,
        /// <summary>
        /// UNKN, NoData and None all equal NA, so a comparison against any of them matches the same
        /// value.
        /// </summary>
        UNKN = NA,
        None = NA
    }
}
