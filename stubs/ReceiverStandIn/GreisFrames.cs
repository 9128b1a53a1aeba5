// A stand-in for the GNSS receiver device: GREIS reply and message framing.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ReceiverStandIn
{
    /// <summary>
    /// Builds the bytes the receiver sends: RE/ER replies, binary messages and "&gt;&gt;" wraps.
    /// </summary>
    internal static class GreisFrames
    {
        private static readonly Regex _dms = new Regex(@"^([NSEW])(\d+)d(\d+)m([\d.]+)s$");

        /// <summary>
        /// GREIS 8-bit checksum: rotate left by 2 and XOR each byte in, then rotate once more.
        /// </summary>
        public static byte Checksum(byte[] bytes, int length)
        {
            byte cs = 0;
            for (var i = 0; i < length; i++)
                cs = (byte)(((cs << 2) | (cs >> 6)) ^ bytes[i]);
            return (byte)((cs << 2) | (cs >> 6));
        }

        /// <summary>
        /// "RE"/"ER", three hex digits of length, then "%comment%" (when given), text and CR LF.
        /// </summary>
        public static byte[] Reply(bool error, string comment, string text)
        {
            var body = Encoding.UTF8.GetBytes((comment == null ? string.Empty : "%" + comment + "%") + text + "\r\n");
            return Encoding.ASCII.GetBytes((error ? "ER" : "RE") + body.Length.ToString("X3")).Concat(body).ToArray();
        }

        /// <summary>
        /// Two-character id, three hex digits of length, the fields and a checksum byte over all
        /// bytes before it; the length counts the fields and the checksum.
        /// </summary>
        public static byte[] Message(string id, params byte[][] fields)
        {
            var payload = fields.SelectMany(f => f).ToArray();
            var frame = Encoding.ASCII.GetBytes(id + (payload.Length + 1).ToString("X3")).Concat(payload).ToList();
            frame.Add(Checksum(frame.ToArray(), frame.Count));
            return frame.ToArray();
        }

        /// <summary>
        /// "&gt;&gt;", three hex digits of length, the wrap id byte, the message, and the checksum
        /// of all bytes before it as two hex digits.
        /// </summary>
        public static byte[] Wrap(byte id, byte[] message)
        {
            var frame = Encoding.ASCII.GetBytes(">>" + (message.Length + 3).ToString("X3")).Concat(new[] { id }).Concat(message).ToArray();
            return frame.Concat(Encoding.ASCII.GetBytes(Checksum(frame, frame.Length).ToString("X2"))).ToArray();
        }

        /// <summary>
        /// "{W84,N55d47m55.26s,E37d31m14.35s,380}" to latitude and longitude in radians and
        /// height in metres; zeros for what cannot be read.
        /// </summary>
        public static double[] ParseGeo(string geo)
        {
            var result = new double[3];
            foreach (var item in (geo ?? string.Empty).Trim('{', '}').Split(',').Select(i => i.Trim()))
            {
                var m = _dms.Match(item);
                if (m.Success)
                {
                    var deg = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)
                              + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) / 60
                              + double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) / 3600;
                    var sign = m.Groups[1].Value == "S" || m.Groups[1].Value == "W" ? -1 : 1;
                    result["NS".Contains(m.Groups[1].Value) ? 0 : 1] = sign * deg * Math.PI / 180;
                }
                else if (double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var height))
                    result[2] = height;
            }
            return result;
        }
    }
}
