/*
 * Small byte helpers: a one-byte rotate-and-XOR checksum, an upper-case hex SHA-1 digest of text
 * in a given encoding, and a bit test on a byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    public static class CRC8_SHA1
    {
        /// <summary>
        /// Rotates the running byte left by 2 and XORs in each of the first `length` bytes, then
        /// rotates once more; for {0x01} the value goes 0, then 1, then 4. The result is always 0
        /// to 255, and `length` must not exceed bytes.Length.
        /// </summary>
        public static ushort ComputeChecksum(byte[] bytes, int length)
        {
            byte crc = 0;
            for (var i = 0; i < length; i++)
            {
                crc = (byte)((crc << 2) | (crc >> 6));
                crc = (byte) (crc ^ bytes[i]);
            }
            crc = (byte) ((crc << 2) | (crc >> 6));

            return crc;
        }

        public static string CalculateSHA1(string text, Encoding enc)
        {
            var buffer = enc.GetBytes(text);
            var cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
            var hash = string.Concat(System.BitConverter.ToString(cryptoTransformSHA1.ComputeHash(buffer)).Replace("-", ""));
            return hash;
        }

        public static bool GetBit(this byte b, int bitNumber)
        {
            // Bit 0 is the least significant bit, so 0x04.GetBit(2) is true.
            return (b & (1 << bitNumber)) != 0;
        }
    }
}
