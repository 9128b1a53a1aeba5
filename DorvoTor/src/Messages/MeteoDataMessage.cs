/*
 * Binary weather record with a Src byte, a uint Time, meteorological floats and two delay parts.
 * Derived properties add the delays, label the source and turn Time into a TimeSpan, and IsEpoch
 * is false.
 */
using System;

namespace DorvoTor.Messages
{
    public class MeteoDataMessage : TelnerenMessageBin
    {
        public byte Src { get; set; }
        public uint Time { get; set; }
        public float Temp { get; set; }
        public float Press { get; set; }
        public float Rh { get; set; }
        public float Pwv { get; set; }
        public float HZdt { get; set; }
        public float WZdt { get; set; }

        /// <summary>
        /// Sum of the two parts: an HZdt of 2.3 and a WZdt of 0.1 give 2.4.
        /// </summary>
        public float Zdt { get { return HZdt + WZdt; } }

        public string DataSource
        {
            get
            {
                // Only 0 maps to "Model"; every other byte value, including 255, reads as "Meteo
                // Station".
                return Src == 0 ? "Model" : "Meteo Station";
            }
        }

        public TimeSpan TimeSpan
        {
            get
            {
                // Time is taken as milliseconds, so 90000 gives 1 minute 30 seconds.
                return TimeSpan.FromMilliseconds(Time);
            }
        }

        public MeteoDataMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public override bool IsEpoch
        {
            get
            {
                return false;
            }
        }
    }
}
