namespace Communication.Radio
{
    /// <summary>
    /// CRC-16/XMODEM (polynomial 0x1021, no reflection, no final xor). The seed is the starting
    /// register, so feeding the previous result continues the CRC over the next bytes.
    /// </summary>
    public class Crc16
    {
        private static readonly ushort[] Table = BuildTable();

        public ushort ComputeChecksum(byte[] bytes, ushort seed = 0)
        {
            var crc = seed;
            foreach (var b in bytes)
            {
                crc = (ushort) ((crc << 8) ^ Table[(crc >> 8) ^ b]);
            }
            return crc;
        }

        private static ushort[] BuildTable()
        {
            var table = new ushort[256];
            for (var i = 0; i < 256; i++)
            {
                var value = (ushort) (i << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x8000) != 0 ? (ushort) ((value << 1) ^ 0x1021) : (ushort) (value << 1);
                }
                table[i] = value;
            }
            return table;
        }
    }
}
