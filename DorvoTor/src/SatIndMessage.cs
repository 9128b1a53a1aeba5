/*
 * Satellite-index message whose ValArray holds one byte index per entry, with static helpers that
 * map an index to a system and to a number within it.
 */
namespace DorvoTor
{
    public class SatIndMessage : SatMessage<byte>
    {
        public SatIndMessage(string header, byte cs) : base(header, cs)
        {
        }
        /// <summary>
        /// Возвращает системный индекс из индекса
        /// </summary>
        public static SatSystem MapIndToSys(byte ind)
        {
            // Ranges are checked in turn; indices outside all of them, such as 0 or 150, fall
            // through to UNKN, while 75 maps to GAL.
            if (ind >= 1 && ind <= 37)
                return SatSystem.GPS;

            if (ind >= 38 && ind <= 70)
                return SatSystem.GLO;

            if (ind >= 71 && ind <= 119)
                return SatSystem.GAL;

            if (ind >= 120 && ind <= 142)
                return SatSystem.SBAS;

            if (ind >= 193 && ind <= 197)
                return SatSystem.QZSS;

            if (ind >= 211 && ind <= 240)
                return SatSystem.BDS;

            if (ind >= 241 && ind <= 247)
                return SatSystem.IRNSS;

            return SatSystem.UNKN;
        }

        public static byte MapIndToPrn(byte ind)
        {
            // Each matched range subtracts its own offset, so 75 gives 5 and 215 gives 5;
            // unmatched indices, such as 1 to 37, come back unchanged.
            if (ind >= 38 && ind <= 69)
                return (byte)(ind - 45);

            if (ind >= 71 && ind <= 119)
                return (byte)(ind - 70);

            if (ind >= 211 && ind <= 240)
                return (byte)(ind - 210);

            if (ind >= 241 && ind <= 247)
                return (byte)(ind - 240);

            return (byte) ind;
        }
    }

    
}
