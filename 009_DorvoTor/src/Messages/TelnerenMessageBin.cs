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
        /// An exact comparison against the float value 2143289344. It is a number, not a bit
        /// pattern, so a NaN never matches it.
        /// </summary>
        public static bool NoData(Single value) { return value == NoDataFloatVal; }
        public static bool NoData(Double value) { return value == NoDataDoubleVal; }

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
        /// This is the number 2143289344 converted to float, not a reinterpretation of its bits.
        /// </summary>
        public static Single NoDataFloatVal = 2143289344;
        /// <summary>
        /// Set from a large integer literal, so the value stored is the nearest double.
        /// </summary>
        public static Double NoDataDoubleVal = 9221120237041091000;
    }
}
