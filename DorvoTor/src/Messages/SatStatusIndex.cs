/*
 * Holds one status byte per satellite plus a solution byte. Static tests classify a status code as
 * used in the position fix or as unhealthy.
 */
using DorvoTor.Enums;
using System;

namespace DorvoTor.Messages
{
    // (1.3.5.8 AND 1.3.5.9 or Existing ETM) Current satellite and solution status index message
    public class SatStatusIndex : SatMessage<Byte>
    {
        public SatStatusIndex(String header, Byte cs) : base(header, cs)
        {
        }

        public Byte Sol { get; set; }

        public static bool UsedInPos(Byte val)
        {

            // True for any code below NavstNoMeas, for the single L2C, L5 and L1C codes, and for
            // three inclusive ranges bounded by pairs of Constants values.
            return (val < Constants.NavstNoMeas) || (val == Constants.NavstL2C) || (val == Constants.NavstL5) || ((val >= Constants.NavstRtkCAP1) && (val <= Constants.NavstRtkCaL2C)) || ((val >= Constants.NavstRtkL5) && (val <= Constants.NavstRtkCaL2Cl5)) || ((val >= Constants.NavstRtkL1CP1) && (val <= Constants.NavstRtkL1CL2C)) || (val == Constants.NavstL1C);
        }

        public static bool Unhealthy(Byte val)
        {
            // True only when the code equals one of five named constants.
            return ((val == Constants.NavstHealthEph) || ((val == Constants.NavstBadAccuracy) || ((val == Constants.NavstEphemerisData) || ((val == Constants.NavstRaim) || (val == Constants.NavstCoarseRaim)))));
        }
    }
}
