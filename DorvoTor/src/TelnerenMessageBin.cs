/*
 * Base for binary messages: stores a checksum byte given at construction and supplies per-type
 * no-data sentinels, with NoData overloads that test a decoded value against them.
 */
namespace DorvoTor
{
    public abstract class TelnerenMessageBin : TelnerenMessage
    {
        public TelnerenMessageBin(string header, byte cs) : base(header)
        {
            _cs = cs;
        }

        private readonly byte _cs;
        // Flags for No Measurements

        public static sbyte NoSByteDataVal = 127;
        /// <summary>
        /// The integer sentinels are each type's maximum. All of them are public static and not
        /// readonly, so reassigning one changes every later NoData result.
        /// </summary>
        public static byte NoDataByteVal = 255;
        public static short NoDataShortVal = 32767;
        public static ushort NoDataUShortVal = 65535;
        public static int NoDataIntVal = 2147483647;
        public static uint NoDataUIntVal = 4294967295;
        public static float NoDataFloatVal = 2.1432893E+9f;
        public static double NoDataDoubleVal = 9.221120237041091E+18;

        /// <summary>
        /// The overload is picked by static type, so pass the field's own type; 255 passed as an
        /// int is compared with the int sentinel and returns false.
        /// </summary>
        public static bool NoData(sbyte value)
        {
            return value == NoSByteDataVal;
        }

        public static bool NoData(byte value)
        {
            return value == NoDataByteVal;
        }

        public static bool NoData(short value)
        {
            return value == NoDataShortVal;
        }

        public static bool NoData(ushort value)
        {
            return value == NoDataUShortVal;
        }

        public static bool NoData(int value)
        {
            return value == NoDataIntVal;
        }

        public static bool NoData(uint value)
        {
            return value == NoDataUIntVal;
        }

        /// <summary>
        /// Uses exact equality: a value differing in the last bit, or NaN, is not treated as
        /// missing.
        /// </summary>
        public static bool NoData(float value)
        {
            return value == NoDataFloatVal;
        }

        public static bool NoData(double value)
        {
            return value == NoDataDoubleVal;
        }
    }
}
