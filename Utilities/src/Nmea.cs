/*
 * Reads a GGA position sentence into a flat object by splitting it on commas and mapping each
 * field position to a property. Fields that are empty or past the end of the split keep their
 * defaults. Latitude and longitude are the exception: regular expressions run over the whole
 * sentence find them and convert them from degrees-and-minutes to signed decimal degrees.
 * GetNmeaParser is the checked entry point, which rejects empty input and turns parse failures
 * into one exception type. NmeaSolution gives localized labels for the fix-quality numbers.
 */
namespace Utilities
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Globalization;


    class Nmea
    {
        public class NmeaPoint
        {
            public double X { get; set; }
            public double Y { get; set; }
        }
        public class NmeaGgaParser
        {
            public string Header { get; set; }

            /// <summary>
            /// Stored as a plain number, so a field such as 123519 becomes 123519.0, with no split
            /// into hours, minutes and seconds.
            /// </summary>
            public double Time { get; set; }

            public double Lattitude { get; set; }

            public char LattitudeHemisphere { get; set; }

            public double Longitude { get; set; }

            public char LongitudeHemisphere { get; set; }

            public int PositionFixIndicator { get; set; }

            public int Satelites { get; set; }

            public double Hdop { get; set; }

            public double Altitude { get; set; }

            public char AltitudeMeters { get; set; }

            public double GeoidHeight { get; set; }

            public char GeoidHeightMeters { get; set; }

            public double Age { get; set; }

            public int Diff { get; set; }

            /// <summary>
            /// Holds the whole last comma-separated field as given, with nothing removed.
            /// </summary>
            public string ChecSum { get; set; }

            /// <summary>
            /// A hemisphere left unset keeps the char default '\0', so an empty or missing field 3
            /// or 5 marks the result invalid.
            /// </summary>
            public bool Invalid => LattitudeHemisphere == 0 || LongitudeHemisphere == 0;
            public static NmeaGgaParser Parse(string gga)
            {
                var parts = gga.Split(',');
                var parser = new NmeaGgaParser
                {
                    Header = parts.ToList().FirstOrDefault(),
                    ChecSum = parts.ToList().LastOrDefault()
                };

                // Each field is guarded by length and emptiness, so a short or partly blank
                // sentence yields zeros instead of failing. Malformed text in a field that is
                // present still throws from Parse.
                if (parts.Length > 1 && string.IsNullOrEmpty(parts[1]) == false)
                    parser.Time = double.Parse(parts[1], CultureInfo.InvariantCulture);
                // The field itself is not parsed. Its non-empty check only gates a regex search
                // over the full sentence, which takes the first match anywhere in it.
                if (parts.Length > 2 && string.IsNullOrEmpty(parts[2]) == false)
                    parser.Lattitude = ParseCoordinates(LatRegEx, gga);
                // char.Parse needs exactly one character, so a longer hemisphere field throws
                // FormatException.
                if (parts.Length > 3 && string.IsNullOrEmpty(parts[3]) == false)
                    parser.LattitudeHemisphere = char.Parse(parts[3]);
                if (parts.Length > 4 && string.IsNullOrEmpty(parts[4]) == false)
                    parser.Longitude = ParseCoordinates(LonRegEx, gga);
                if (parts.Length > 5 && string.IsNullOrEmpty(parts[5]) == false)
                    parser.LongitudeHemisphere = char.Parse(parts[5]);


                if (parts.Length > 6 && string.IsNullOrEmpty(parts[6]) == false)
                    parser.PositionFixIndicator = int.Parse(parts[6], CultureInfo.InvariantCulture);
                if (parts.Length > 7 && string.IsNullOrEmpty(parts[7]) == false)
                    parser.Satelites = int.Parse(parts[7], CultureInfo.InvariantCulture);
                if (parts.Length > 8 && string.IsNullOrEmpty(parts[8]) == false)
                    parser.Hdop = double.Parse(parts[8], CultureInfo.InvariantCulture);
                if (parts.Length > 9 && string.IsNullOrEmpty(parts[9]) == false)
                    parser.Altitude = double.Parse(parts[9], CultureInfo.InvariantCulture);

                if (parts.Length > 10 && string.IsNullOrEmpty(parts[10]) == false)
                    parser.AltitudeMeters = char.Parse(parts[10]);
                if (parts.Length > 11 && string.IsNullOrEmpty(parts[11]) == false)
                    parser.GeoidHeight = double.Parse(parts[11], CultureInfo.InvariantCulture);
                if (parts.Length > 12 && string.IsNullOrEmpty(parts[12]) == false)
                    parser.GeoidHeightMeters = char.Parse(parts[12]);
                if (parts.Length > 13 && string.IsNullOrEmpty(parts[13]) == false)
                    parser.Age = double.Parse(parts[13], CultureInfo.InvariantCulture);

                // Field 14 is never read. Diff comes from field 15 and needs at least 16 parts.
                if (parts.Length > 15 && string.IsNullOrEmpty(parts[15]) == false)
                    parser.Diff = int.Parse(parts[15], CultureInfo.InvariantCulture);

                return parser;
            }

            /// <summary>
            /// Two digits of degrees, then the minutes with a decimal part, then a comma and the
            /// hemisphere letter.
            /// </summary>
            private static readonly Regex LatRegEx = new Regex(@"(\d{2})(\d+\.\d+),([N,S])");

            /// <summary>
            /// Same shape as the latitude pattern, but with three digits of degrees.
            /// </summary>
            private static readonly Regex LonRegEx = new Regex(@"(\d{3})(\d+\.\d+),([W,E])");

            private static double ParseCoordinates(Regex regEx, string gga)
            {
                var match = regEx.Match(gga);
                if (match.Groups.Count != 4)
                    return 0;

                // Degrees plus minutes over 60. For 4807.038,N the groups are 48 and 07.038,
                // giving 48 + 7.038 / 60 = 48.1173.
                var val = double.Parse(match.Groups[1].ToString(), CultureInfo.InvariantCulture) + double.Parse(match.Groups[2].ToString(), CultureInfo.InvariantCulture) / 60;
                var hem = match.Groups[3].ToString();

                // South and west give a negative value, so 01131.000,W becomes -(11 + 31 / 60) =
                // -11.5167.
                return hem == "N" || hem == "E" 
                    ? val 
                    : -val;
            }

            /// <summary>
            /// A null or empty sentence is rejected up front. Any parse failure is logged and
            /// rethrown as DravirixNetException carrying the trimmed sentence.
            /// </summary>
            public static NmeaGgaParser GetNmeaParser(string gga)
            {
                if (string.IsNullOrEmpty(gga))
                    throw new ArgumentException(nameof(gga));

                try
                {
                    return Parse(gga);
                }
                catch (Exception e)
                {
                    Logger.TraceError(e);
                    throw new DravirixNetException(gga.Trim());
                }
            }
        }
        /// <summary>
        /// The implicit values run from 0 to 8 and match the number that opens each label, so an
        /// int such as PositionFixIndicator can be cast straight to this enum.
        /// </summary>
        public enum NmeaSolution
        {
            [LocalizedEnum("0 Fix not available or invalid", NameResourceType = typeof(LocalResources.Properties.Resources))]
            Invalid = 0,        // Fix not available or invalid
            [LocalizedEnum("1 GPS SPS Mode (single point mode), fix valid", NameResourceType = typeof(LocalResources.Properties.Resources))]
            StandAlone,         // GPS SPS Mode (single point mode), fix valid
            [LocalizedEnum("2 Differential GPS SPS Mode, fix valid", NameResourceType = typeof(LocalResources.Properties.Resources))]
            DGPS,               // Differential GPS SPS Mode, fix valid
            [LocalizedEnum("3 GPS PPS Mode (single point mode), fix valid", NameResourceType = typeof(LocalResources.Properties.Resources))]
            PpsMode,            // GPS PPS Mode (single point mode), fix valid
            [LocalizedEnum("4 RTK fixed", NameResourceType = typeof(LocalResources.Properties.Resources))]
            RtkFixed,           // RTK fixed
            [LocalizedEnum("5 RTK float", NameResourceType = typeof(LocalResources.Properties.Resources))]
            RtkFloat,           // RTK float
            [LocalizedEnum("6 Estimated (dead reckoning) mode", NameResourceType = typeof(LocalResources.Properties.Resources))]
            Estimated,          // Estimated (dead reckoning) mode
            [LocalizedEnum("7 Manual input mode", NameResourceType = typeof(LocalResources.Properties.Resources))]
            Manual,             // Manual input mode
            [LocalizedEnum("8 Simulator mode", NameResourceType = typeof(LocalResources.Properties.Resources))]
            Simulator,

        }
    }
}
