/*
 * RawGnss describes one receiver frame held as bytes: Raw holds a header of HeaderLength bytes
 * followed by Length body bytes. Body copies the body out on first use. Validate picks one of two
 * checks by Type: the raw form ends in a one-byte checksum, the other form in two ASCII hex
 * digits. Both compare that value with CRC8_SHA1.ComputeChecksum over the preceding bytes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DorvoTor.Enums;
using Utilities;

namespace DorvoTor
{
    public struct RawGnss
    {
        public RawGnssType Type { get; set; }
        public string Header { get; set; }
        public Int32 Length { get; set; }
        public byte[] Raw { get; set; }
        /// <summary>
        /// Header plus body: a Length of 10 gives 15.
        /// </summary>
        public Int32 RawLength { get { return (Length + HeaderLength); } }

        private byte[] _body;

        /// <summary>
        /// Raw must hold at least HeaderLength + Length bytes, or BlockCopy throws.
        /// </summary>
        public byte[] Body
        {
            get
            {
                // The copy is made once and cached. Because RawGnss is a struct, a copy taken
                // before the first read keeps its own null cache and copies again. Changing Raw or
                // Length after the first read does not refresh the cache.
                if (_body == null)
                {
                    _body = new byte[Length];
                    System.Buffer.BlockCopy(Raw, HeaderLength, _body, 0, Length);
                }
                return _body;
            }
        }

        /// <summary>
        /// The last two bytes are parsed as hex text, so "3F" gives 63; if they are not valid hex,
        /// TryParse leaves cs at 0. The checksum covers every byte before them.
        /// </summary>
        public static bool ValidateWrap(byte[] mess)
        {
            if (mess.Length < 2)
                return false;
            ushort cs;
            UInt16.TryParse(Encoding.ASCII.GetString(mess.Skip(mess.Length - 2).ToArray()),
                             System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out cs);
            var checkSum = CRC8_SHA1.ComputeChecksum(mess.Take(mess.Length - 2).ToArray(), mess.Length - 2);


            return cs == checkSum;
        }
        /// <summary>
        /// The final byte is the checksum itself, compared with the value computed over all earlier
        /// bytes.
        /// </summary>
        public static bool ValidateRaw(byte[] mess)
        {
            if (mess.Length < 2)
                return false;
            ushort cs = mess.Last();
            var checkSum = CRC8_SHA1.ComputeChecksum(mess.Take(mess.Length - 1).ToArray(), mess.Length - 1);
            return cs == checkSum;
        }
        public bool Validate()
        {
            // RawMess frames use the single-byte check; every other Type uses the hex-text check.
            return Type == RawGnssType.RawMess ? ValidateRaw(Raw) : ValidateWrap(Raw);
        }
        /// <summary>
        /// Static and writable, so changing it moves the body offset and RawLength for every
        /// RawGnss.
        /// </summary>
        public static int HeaderLength = 5;
    }
}
