/*
 * Per-satellite status bytes in ValArray plus a solution byte, with a test for whether a status
 * counts as used in the position.
 */
namespace DorvoTor
{
    public class SatStatusIndex : SatMessage<byte>
    {
        public SatStatusIndex(string header, byte cs) : base(header, cs)
        {
        }

        public byte Sol { get; set; }

        public static bool UsedInPos(byte val)
        {
            // Unfolded, this is true when val is below NavstNoMeas, equals NavstL2C, NavstL5 or
            // NavstL1C, or lies inside one of the three inclusive RTK ranges.
            return
                !(val >= Constants.NavstNoMeas && val != Constants.NavstL2C && val != Constants.NavstL5
                  && (val < Constants.NavstRtkCAP1 || val > Constants.NavstRtkCaL2C)
                  && (val < Constants.NavstRtkL5 || val > Constants.NavstRtkCaL2Cl5)
                  && (val < Constants.NavstRtkL1CP1 || val > Constants.NavstRtkL1CL2C)) || val == Constants.NavstL1C;
        }
    }
}
