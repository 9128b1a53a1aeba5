using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Utilities
{
    public static class ParseUtils

    {
        /// <summary>
        /// Matches "{digits,digits}"; either side may be empty, because \d* also accepts zero
        /// digits.
        /// </summary>
        public static Regex FsRegEx = new Regex(@"{(\d*),(\d*)}");

        /// <summary>
        /// Split a value of the form "{Frame,X,Y,Z}" into its four parts.
        /// </summary>
        /// <param name="data">The value to convert.</param>
        /// <returns>The four parts, or an empty array if the value does not match</returns>
        public static string[] ParseCartesian(string data)
        {
            // The lazy groups split on the first three commas, so only the last part may contain
            // further commas.
            var regValIn = new Regex(@"{(.+?),(.+?),(.+?),(.+?)}");

            var matches = regValIn.Match(data);
            if (!matches.Success) return new string[0];
            return new List<string> { matches.Groups[1].Value, matches.Groups[2].Value, matches.Groups[3].Value, matches.Groups[4].Value }.ToArray();
        }
        
        /// <summary>
        /// Writes "{sys,N12d30m0.000000s,E...,alt}". For example, lat -12.5 gives S, 12 degrees and
        /// 0.5*60 = 30 minutes. Seconds keep six decimals and altitude four, in invariant culture.
        /// </summary>
        public static string GeodeticCoordinates(string coordSys, double lat, double lon, double alt)
        {
            int latDegs = (int)Math.Abs(lat);
            double latMinsRaw = ((Math.Abs(lat) - latDegs) * 60);
            int latMins = (int)latMinsRaw;
            double latSecs = (latMinsRaw - latMins) * 60;
            int longDegs = (int)Math.Abs(lon);
            double longMinsRaw = ((Math.Abs(lon) - longDegs) * 60);
            int longMins = (int)longMinsRaw;
            double longSecs = (longMinsRaw - longMins) * 60;
            return String.Format(CultureInfo.InvariantCulture, "{{{0},{1}{2}d{3}m{4:0.000000}s,{5}{6}d{7}m{8:0.000000}s,{9:0.0000}}}", coordSys, lat >= 0 ? "N" : "S", latDegs, latMins, latSecs, lon >= 0 ? "E" : "W", longDegs, longMins, longSecs, alt);
        }

        public static string ParseGeodeticCoordinateSys(string value)
        {
            // The class [N|S] also accepts '|', and only a text like this matches; otherwise the
            // method returns an empty string.
            var regValIn = new Regex(@"{(.+?),([N|S])(.+?)d(.+?)m(.+?)s,([E|W])(.+?)d(.+?)m(.+?)s,(.+?)}");
            var matches = regValIn.Match(value);
            return !matches.Success ? string.Empty : matches.Groups[1].Value;
        }

        /// <summary>
        /// Parse geodetci coordinates format example - {D2000Planet,N0d0m0.0s,E0d0m0.0s,100000}
        /// </summary>
        /// <param name="geodeticValue">Geodetic coordinats</param>
        /// <returns>Array of strings ['[N|S]', Degrees (latitude)', Minuts(latitude)', 'Seconds(latitude)', [E|W]', 'Degrees (longitude)', 'Minutes (longitude)', 'Seconds (longitude)', 'Altitude']</returns>
        public static string[] ParseGeodeticCoordinats(string geodeticValue)
        {
            var regValIn = new Regex(@"{(.+?),([N|S])(.+?)d(.+?)m(.+?)s,([E|W])(.+?)d(.+?)m(.+?)s,(.+?)}");
            var matches = regValIn.Match(geodeticValue);
            if (!matches.Success) return new string[0];
            return new[] { matches.Groups[2].Value, matches.Groups[3].Value, matches.Groups[4].Value, matches.Groups[5].Value, matches.Groups[6].Value, matches.Groups[7].Value, matches.Groups[8].Value, matches.Groups[9].Value, matches.Groups[10].Value };
        }

        /// <summary>
        /// Parse geodetci coordinates format example - {D2000Planet,N0d0m0.0s,E0d0m0.0s,100000}
        /// </summary>
        /// <param name="geodeticValue">Geodetic coordinats</param>
        /// <returns>Array of values [Latitude, Longitude, Altitude]</returns>
        public static double[] GetGeodeticCoordinats(string geodeticValue)
        {
            var values = ParseGeodeticCoordinats(geodeticValue);
            var list = new List<double>();

            // Fractional minutes: minutes + seconds/60. For example, 30m 36s gives 30.6, and
            // dividing by 60 then adds 0.51 degree.
            double minutes = int.Parse(values[2]) + (double.Parse(values[3], CultureInfo.InvariantCulture) / 60);
            double latitude = int.Parse(values[1]) + minutes / 60;
            // Any letter other than "S" is treated as north; only "S" negates the value.
            if (values[0] == "S")
                list.Add(-latitude);
            else
                list.Add(latitude);

            minutes = int.Parse(values[6]) + (double.Parse(values[7], CultureInfo.InvariantCulture) / 60);
            double longitude = int.Parse(values[5]) + minutes / 60;
            if (values[4] == "W")
                list.Add(-longitude);
            else
                list.Add(longitude);

            list.Add(double.Parse(values[8], CultureInfo.InvariantCulture));

            return list.ToArray();
        }

        /// <summary>
        /// Parse cartesian coordinates format example - {D2000Planet,6378137,0,0} 
        /// </summary>
        /// <param name="cartesianValue"></param>
        /// <returns>Cartesian instanace</returns>
        public static Cartesian GetCartesianCoordinats(string cartesianValue)
        {
            Cartesian cartesian = new Cartesian();
            var matches = ParseCartesian(cartesianValue.Trim());
            // If the text has no four parts, a default Cartesian is returned. If a single number
            // does not parse, that coordinate is left at its default and no exception is thrown.
            if (matches.Length == 4)
            {
                cartesian.EllipsoidString = matches[0];

                double value;
                // Plus signs are removed before parsing, and NumberStyles.Any also accepts
                // thousands separators and currency symbols.
                if (double.TryParse(matches[1].Replace("+", ""), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    cartesian.X = value;
                if (double.TryParse(matches[2].Replace("+", ""), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    cartesian.Y = value;
                if (double.TryParse(matches[3].Replace("+", ""), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    cartesian.Z = value;
            }
            return cartesian;
        }
    }
}
