using System;

namespace DorvoTor.Enums
{
    // (1.5.5.5.2) SBAS integrity bit flags enumeration
    [Flags]
    public enum SBASIntegrity
    {
        /// <summary>
        /// HPL and VPL use the opposite bits to RmIntegrity: VPL is 0x1 and HPL is 0x2.
        /// </summary>
        GBAS_NO_ALERT = 0x0,

        GBAS_VPL_ALERT = 0x1,

        GBAS_HPL_ALERT = 0x2,

        GBAS_BAM_ALERT = 0x4
    }
}
