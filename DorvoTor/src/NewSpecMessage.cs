using System;
using System.Text;

namespace DorvoTor
{
    /// <summary>
    /// Spectrum points; the Band getter throws when SpectrumName is null.
    /// </summary>
    public class NewSpecMessage : TelnerenMessageBin
    {
        public int Frq0;
        public NewSpecMessage(string header, byte cs) : base(header, cs) {}

        /// <summary>
        /// Integer ID of the source spectrum.
        /// </summary>
        public byte NameId { get; set; }

        /// <summary>
        /// Number of input spectrum points. NOut == 1 means a fast RMS measurement
        /// </summary>
        public byte N { get; set; }
        /// <summary>
        /// Number of output spectrum points, NOut &lt;= N.
        /// </summary>
        public short NOut { get; set; }

        public byte[] SpectrumName { get; set; }

        /// <summary>
        /// Millisecond receiver uptime.
        /// </summary>
        public int TimeTag { get; set; }
        
        /// <summary>
        /// Spectrum points
        /// </summary>
        public short[] Points { get; set; }

        public byte[] LogPoint { get; set; }
        public char Antenna { get; set; }

        public string Band => Encoding.ASCII.GetString(SpectrumName);
        /// <summary>
        /// Returns empty when LogPoint is null or has no bytes.
        /// </summary>
        public string Mode => LogPoint != null && LogPoint.Length != 0
                                      ? Encoding.ASCII.GetString(LogPoint)
                                      : String.Empty;

        public float Frq00 { get; set; }
        public float CurStep { get; set; }
        public int CurSize { get; set; }
        /// <summary>
        /// Not counted as an epoch message.
        /// </summary>
        public override bool IsEpoch => false;
    }
}
