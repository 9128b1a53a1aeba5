/*
 * Builds a four-part System.Version from a radio firmware version string by running several regex
 * patterns over it. Every pattern that matches overwrites the parts it captures, so later patterns
 * in the array win where they overlap.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Utilities
{
    public class RadioFwVersion
    {
        private static readonly Regex[] Regexs = {
                                                    new Regex(@"(\d+)\.(\d+)\.(\d+)"),
                                                    new Regex(@"Ver\.(\d+)\.(\d+)Rev(\d+)B(\d+)"),
                                                    new Regex(@"Ver\.(\d+)\.(\d+)$"),
                                                    new Regex(@"(\d+)\.(\d+)\.(\d+)\.(\d+)"),
                                                 };
        /// <summary>
        /// The input must not be null, since Replace is called on it.
        /// </summary>
        public static RadioFwVersion ParseSoftVer(string sfVer)
        {
            var major = 0;
            var minor = 0;
            var rev = 0;
            var patch = 0;
            int n;
            // Spaces are removed first, so "Ver. 2.10" still matches. Parts that never match stay
            // 0, so an unrecognised string gives 0.0.0.0.
            foreach (var match in Regexs.Select(regex => regex.Match(sfVer.Replace(" ", string.Empty))).Where(match => match.Success && match.Groups.Count > 1))
            {
                // Minor is only taken when major parses.
                if (int.TryParse(match.Groups[1].Value, out major))
                    if (match.Groups.Count > 2 && int.TryParse(match.Groups[2].Value, out n))
                        minor = n;
                // Revision and patch come only from patterns with a third or fourth group.
                if (match.Groups.Count > 3 && int.TryParse(match.Groups[3].Value, out n))
                    rev = n;
                if (match.Groups.Count > 4 && int.TryParse(match.Groups[4].Value, out n))
                    patch = n;
            }

            return new RadioFwVersion
            {
                Version = new Version(major, minor, rev, patch)
            };

        }

        public System.Version Version { get; set; }
    }
}
