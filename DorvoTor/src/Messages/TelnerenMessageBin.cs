using System;

namespace DorvoTor.Messages
{
    /// <summary>
    /// Base class for binary messages, with the sentinel values that mean "no data".
    /// </summary>
    public abstract class TelnerenMessageBin : TelnerenMessage
    {
        private byte _cs;
        public TelnerenMessageBin(string header, byte cs) : base(header)
        {
            _cs = cs;
        }

        public static bool NoData(sbyte value) { return value == NoSByteDataVal; }
        public static bool NoData(byte value) { return value == NoDataByteVal; }
        public static bool NoData(short value) { return value == NoDataShortVal; }
        public static bool NoData(ushort value) { return value == NoDataUShortVal; }
        public static bool NoData(int value) { return value == NoDataIntVal; }
        public static bool NoData(uint value) { return value == NoDataUIntVal; }
        /// <summary>
        /// An exact comparison of the bit pattern against NoDataFloatVal, the NaN whose bits
        /// are 2143289344.
        /// </summary>
        public static bool NoData(Single value) { return BitConverter.ToInt32(BitConverter.GetBytes(value), 0) == BitConverter.ToInt32(BitConverter.GetBytes(NoDataFloatVal), 0); }
        public static bool NoData(Double value) { return BitConverter.DoubleToInt64Bits(value) == BitConverter.DoubleToInt64Bits(NoDataDoubleVal); }

        /// <summary>
        /// Byte.MaxValue shifted right by one, which is 127.
        /// </summary>
        public static SByte NoSByteDataVal = Byte.MaxValue >> 1; //127;
        public static Byte NoDataByteVal = Byte.MaxValue; //255;
        public static Int16 NoDataShortVal = Int16.MaxValue; //32767;
        public static UInt16 NoDataUShortVal = UInt16.MaxValue; //65535;
        public static Int32 NoDataIntVal = Int32.MaxValue; //2147483647;
        public static UInt32 NoDataUIntVal = UInt32.MaxValue; //4294967295;
        /// <summary>
        /// This is the bit pattern 2143289344 reinterpreted as a float (a NaN).
        /// </summary>
        public static Single NoDataFloatVal = BitConverter.ToSingle(BitConverter.GetBytes(2143289344), 0);
        /// <summary>
        /// The bit pattern 0x7FF8000000000000 (9221120237041090560) reinterpreted as a double (a NaN).
        /// </summary>
        public static Double NoDataDoubleVal = BitConverter.Int64BitsToDouble(0x7FF8000000000000);
    }
}
