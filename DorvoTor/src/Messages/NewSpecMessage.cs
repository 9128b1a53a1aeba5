/*
 * Spectrum message holding sample Points and frequency fields, with two byte arrays read as ASCII
 * text for the Band and Mode labels. IsEpoch is false.
 */
using System;
using System.Text;

namespace DorvoTor.Messages
{
    public class NewSpecMessage : TelnerenMessageBin
    {
        public int Frq0;

        public NewSpecMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public byte NameId { get; set; }

        public byte N { get; set; }

        public short NOut { get; set; }

        public short[] Points { get; set; }

        public float Frq00 { get; set; }

        public float CurStep { get; set; }

        public int CurSize { get; set; }

        public Byte[] SpectrumName { get; set; }

        public int TimeTag { get; set; }
        public Byte[] LogPoint { get; set; }

        public Char Antenna { get; set; }

        /// <summary>
        /// ASCII decoding of SpectrumName. SpectrumName must be set before Band is read, since
        /// GetString throws on null.
        /// </summary>
        public string Band { get { return Encoding.ASCII.GetString(SpectrumName); } }
        /// <summary>
        /// Returns an empty string when LogPoint is null or empty, and its ASCII text otherwise.
        /// </summary>
        public string Mode { get { return (LogPoint == null || LogPoint.Length == 0) ? string.Empty : Encoding.ASCII.GetString(LogPoint); } }

        public override bool IsEpoch
        {
            get
            {
                return false;
            }
        }
    }
}
