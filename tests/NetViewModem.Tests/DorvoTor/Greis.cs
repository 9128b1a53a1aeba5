using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NetViewModem.Tests.DorvoTorTests
{
    /// <summary>
    /// Builds receiver frames byte by byte: a two-character id, three hex digits of length, the
    /// body, and the GREIS checksum.
    /// </summary>
    internal static class Greis
    {
        /// <summary>
        /// GREIS 8-bit checksum: rotate left by 2 and XOR each byte in, then rotate once more.
        /// </summary>
        public static byte Checksum(IEnumerable<byte> bytes)
        {
            byte cs = 0;
            foreach (var b in bytes)
                cs = (byte)(((cs << 2) | (cs >> 6)) ^ b);
            return (byte)((cs << 2) | (cs >> 6));
        }

        /// <summary>
        /// A binary message: the length counts the fields and the trailing checksum byte, which
        /// covers the id, the length digits and the fields.
        /// </summary>
        public static byte[] Message(string id, params byte[][] fields)
        {
            var payload = fields.SelectMany(f => f).ToArray();
            var frame = Encoding.ASCII.GetBytes(id + (payload.Length + 1).ToString("X3")).Concat(payload).ToList();
            frame.Add(Checksum(frame));
            return frame.ToArray();
        }

        /// <summary>
        /// A "&gt;&gt;" frame around a message: one id byte, the message, then the checksum of all
        /// bytes before it as two ASCII hex digits.
        /// </summary>
        public static byte[] Wrap(byte id, byte[] message)
        {
            var frame = Encoding.ASCII.GetBytes(">>" + (message.Length + 3).ToString("X3")).Concat(new[] { id }).Concat(message).ToList();
            frame.AddRange(Encoding.ASCII.GetBytes(Checksum(frame).ToString("X2")));
            return frame.ToArray();
        }

        public static byte[] B(params byte[] v) => v;
        public static byte[] I16(short v) => BitConverter.GetBytes(v);
        public static byte[] I32(int v) => BitConverter.GetBytes(v);
        public static byte[] U32(uint v) => BitConverter.GetBytes(v);
        public static byte[] F(float v) => BitConverter.GetBytes(v);
        public static byte[] D(double v) => BitConverter.GetBytes(v);
        public static byte[] Text(string s, int size) => Encoding.ASCII.GetBytes(s.PadRight(size, '\0'));
    }
}
