using System;
using System.Linq;
using System.Text;
using Utilities;

namespace DorvoTor
{
	/// <summary>
	/// Holds the text of one NMEA sentence.
	/// </summary>
	public class NmeaMessage
    {
        public string Text { get; set; }
        public static bool ValidateNmeaText(string mess)
        {
            // Anything shorter than the two-character hex checksum cannot be checked.
            if (mess.Length < 2)
                return false;
            ushort cs;
            // A checksum that does not parse as hex leaves cs at 0, so such sentences fail unless
            // the computed checksum is also 0.
            UInt16.TryParse(mess.Substring(mess.Length - 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out cs);
            // Skips the leading character and leaves out the last three characters, which hold the
            // separator and the two hex digits before the end. NMEA XORs those characters together.
            var checkSum = Encoding.UTF8.GetBytes(mess).Skip(1).Take(mess.Length - 4).Aggregate(0, (acc, b) => acc ^ b);
            return cs == checkSum;
        }
    }
}
