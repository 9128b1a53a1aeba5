/*
 * Esi packs a system byte and a second byte whose meaning depends on that system, and
 * ExSatIndMessage carries an array of these entries.
 */
using System;
using DorvoTor.Enums;

namespace DorvoTor.Messages
{
    public struct Esi
    {
        private byte _sys;
        private byte _prn;

        public Esi(byte sys, byte prn)
        {
            _sys = sys;
            _prn = prn;
        }

        /// <summary>
        /// For GLO, the second byte is read as a signed Freq and SatNum is 0; for any other system
        /// it is SatNum and Freq is 0. Example: GLO with byte 250 gives Freq -6, while GPS with 12
        /// gives SatNum 12.
        /// </summary>
        public byte SatNum { get { return (byte) (_sys == (int)SatSystem.GLO ? 0 : _prn); } }
        public SByte Freq { get { return (sbyte) (_sys == (int) SatSystem.GLO ? _prn : 0); } }
        public SatSystem System{get { return (SatSystem) _sys; }}
    }
    public class ExSatIndMessage : TelnerenMessageBin
    {
        public ExSatIndMessage(string header, byte cs) : base(header, cs)
        {
        }

        public Esi[] ESi { get; set; }
    }
}
