/*
 * Classifies satellite system values as known or unknown.
 */
using System;
using DorvoTor.Enums;

namespace DorvoTor
{

    public static class SatHelper
    {
        /// <summary>
        /// Returns true for UNKN_0 and UNKN_255, which are named members, and for any number with
        /// no SatSystem member. Every other defined member gives false.
        /// </summary>
        public static bool IsUnKnownSatSys(DorvoTor.Enums.SatSystem sys)
        {
            switch (sys)
            {
                case SatSystem.UNKN_0:
                case SatSystem.UNKN_255:
                    return true;
            }
            return !Enum.IsDefined(typeof(SatSystem), sys);
        }
    }
}
