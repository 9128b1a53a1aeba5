/*
 * Treats each value as a satellite index and decodes it into a satellite system and a per-system
 * number, using fixed index ranges.
 */
using DorvoTor.Enums;
using System;

namespace DorvoTor.Messages
{
    public class SatIndMessage : SatMessage<Byte>
    {
        public SatIndMessage(string header, Byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Ranges are checked in order, and 0 and 255 map to their own unknown values. Example: 40
        /// gives GLO and 150 gives SBAS.
        /// </summary>
        static public SatSystem MapIndToSys(Byte ind)
        {
            if ((ind >= 1) && (ind <= 37)) return SatSystem.GPS;
            if ((ind >= 38) && (ind <= 70)) return SatSystem.GLO;
            if (ind == 255) return SatSystem.UNKN_255;
            if ((ind >= 71) && (ind <= 119)) return SatSystem.GAL;
            if ((ind >= 120) && (ind <= 192)) return SatSystem.SBAS;
            if ((ind >= 193) && (ind <= 210)) return SatSystem.QZSS;
            if ((ind >= 211) && (ind <= 254)) return SatSystem.BDS;
            if (ind == 0) return SatSystem.UNKN_0;
            return (SatSystem)ind;
        }

        /// <summary>
        /// Subtracts each system's offset. Example: index 50 gives 5, 80 gives 10 and 220 gives 10;
        /// indices outside these three ranges are returned as they are.
        /// </summary>
        static public Byte MapIndToPrn(Byte ind)
        {
            if ((ind >= 38) && (ind <= 69)) return (Byte)(ind - 45);
            if ((ind >= 71) && (ind <= 119)) return (Byte)(ind - 70);
            if ((ind >= 211) && (ind <= 254)) return (Byte)(ind - 210);
            return ind;
        }
    }
}
