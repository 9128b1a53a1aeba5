/*
 * Converts decimal degrees to degrees, minutes and seconds, either as separate strings or as one
 * formatted string, and converts the separate strings back. The sign becomes a heading letter: W
 * or E for longitude, S or N for latitude. Degrees and minutes are taken with Floor, and the
 * remainder times 60 feeds the next part. Seconds are rounded to a chosen number of decimal
 * places.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Utilities
{
    public class Coordinates
    {
        /// <summary>
        /// Lon and Lat share the values of Longitude and Latitude, so the switch cases below match
        /// either name.
        /// </summary>
        public enum CoordinateType
        {
            Longitude,
            Latitude,
            Lon = Longitude,
            Lat = Latitude
        }

        public class CoordinateStruct
        {
            public string DD;
            public string Mm;
            public string Ss;
            public string Heading;
        }

        /// <summary>
        /// Example: -12.5 as Longitude gives DD "12", Mm "30", Ss "00" and Heading "W". Seconds are
        /// rounded to 8 places.
        /// </summary>
        public static CoordinateStruct DDtoDMSStruct(double coord, CoordinateType type)
        {
            var b = coord;
            var co = new CoordinateStruct();
            var negative = b < 0;
            var numbersPart = System.Math.Abs(b);
            var deg = System.Math.Floor(numbersPart);
            numbersPart -= deg;
            numbersPart *= 60;
            var min = System.Math.Floor(numbersPart);
            numbersPart -= min;
            numbersPart *= 60;
            var sec = System.Math.Round(numbersPart, 8);
            char ch;
            // Yields '0' as the padding character; padding only widens one-character values, so
            // seconds such as 5.25 stay "5.25".
            char.TryParse("0", out ch);
            co.DD = deg.ToString(CultureInfo.InvariantCulture);
            co.Mm = min.ToString(CultureInfo.InvariantCulture).PadLeft(2, ch);
            co.Ss = sec.ToString(CultureInfo.InvariantCulture).PadLeft(2, ch);
            switch (type)
            {
                case CoordinateType.Longitude:
                    co.Heading = negative ? "W" : "E";
                    break;
                case CoordinateType.Latitude:
                    co.Heading = negative ? "S" : "N";
                    break;
            }
            return co;
        }

        /// <summary>
        /// A heading of W (longitude) or S (latitude) negates the result, and any other heading,
        /// null included, leaves it positive. The parts are parsed with only a decimal point
        /// allowed, so a minus sign or spaces make it return false with value 0. Example: "12",
        /// "30", "36", "W" gives -12.51.
        /// </summary>
        public static bool DmStoDDStruct(CoordinateStruct data, CoordinateType type, out double value)
        {
            value = 0.0;
            var d = false;
            switch (type)
            {
                case CoordinateType.Longitude:
                    d = data.Heading == "W";
                    break;
                case CoordinateType.Latitude:
                    d = data.Heading == "S";
                    break;
            }
            double v;
            if (!double.TryParse(data.DD, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v))
                return false;
            double m;
            if (!double.TryParse(data.Mm, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out m))
                return false;
            double s;
            if (!double.TryParse(data.Ss, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out s))
                return false;
            value = v + (m / 60) + (s / 3600);
            if (d) value = value * (-1);
            return true;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public static string DDtoDMS(double coordinate, CoordinateType type)
        {
            // Rounds seconds to 8 decimal places.
            return DDtoDMS(coordinate, type, 8);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public static string DDtoDMS(double coordinate, CoordinateType type, int round)
        {
            var negative = coordinate < 0;
            coordinate = System.Math.Abs(coordinate);
            var deg = System.Math.Floor(coordinate);
            coordinate -= deg;
            coordinate *= 60;
            var min = System.Math.Floor(coordinate);
            coordinate -= min;
            coordinate *= 60;
            // With round 0, 10.99999 gives 59 minutes and 59.964 seconds, which rounds to 60, so
            // the carry below makes it 11 degrees, 0 minutes, 0 seconds.
            var sec = System.Math.Round(coordinate, round);
        // rounding correction
            if (sec >= 60)
            {
                sec = 0;
                min++;
                if (min >= 60)
                {
                    min = 0;
                    deg++;
                }
            }
            char ch;
            char.TryParse("0", out ch);
            var a = deg.ToString(CultureInfo.InvariantCulture);
            var b = min.ToString(CultureInfo.InvariantCulture).PadLeft(2, ch);
            var c = sec.ToString(CultureInfo.InvariantCulture).PadLeft(2, ch);
            // Example: 12.5 as Latitude gives 12°30'00"N.
            var str = string.Format(CultureInfo.InvariantCulture, "{0}°{1}'{2}\"", a, b, c);
            switch (type)
            {
                case CoordinateType.Longitude:
                    str = str + (negative ? "W" : "E");
                    break;
                case CoordinateType.Latitude:
                    str = str + (negative ? "S" : "N");
                    break;
            }
            return str;
        }
    }
}
