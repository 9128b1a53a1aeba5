/*
 * Plain value holder for pairing flags and settings; as a struct it is copied on assignment, so
 * edits to a copy leave the original unchanged.
 */
using System;

namespace Controllers.GnssModem
{
    /// <summary> Хранение флагов и свойств пары модемов. </summary>
    public struct PairingWaiting
    {
        #region Properties

        public bool IsWaiting { get; set; }
        public bool IsPairing { get; set; }
        public bool IsRebooting { get; set; }
        public string ModemModel { get; set; }
        public char BltPort { get; set; }
        public DateTime LastTime { get; set; }

        #endregion
    }
}
