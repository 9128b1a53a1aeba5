using System;

namespace DorvoTor.Enums
{
    // (1.5.4.4.2) RAIM Integrity flag enumeration
    [Flags]
    public enum RmIntegrity
    {
        /// <summary>
        /// Bit values match the RAIM AlertFlags byte.
        /// </summary>
        NO_ALERT = 0x0,

        HPL_ALERT = 0x1,

        VPL_ALERT = 0x2
    }
}
