using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NetInterfaces
{
    /// <summary>
    /// A client connected to the receiver's Wi-Fi access point.
    /// </summary>
    public class WifiClient
    {
        private static readonly Regex MacRegex = new Regex("^[0-9A-Fa-f]{2}([:-][0-9A-Fa-f]{2}){5}$");

        public string Mac { get; set; }

        public string Ip { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// One client per reply line, written as "mac,ip,name" (ip and name may be missing),
        /// optionally in GREIS list braces, e.g. "{00:1a:2b:3c:4d:5e,192.168.0.10,phone}".
        /// Lines that do not start with a MAC address are skipped.
        /// </summary>
        public static List<WifiClient> ParseReplyToWiFiClientList(string[] lines)
        {
            var clients = new List<WifiClient>();
            if (lines == null)
                return clients;

            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var fields = line.Trim().Trim('{', '}').Split(',').Select(f => f.Trim().Trim('"')).ToArray();
                if (!MacRegex.IsMatch(fields[0]))
                    continue;

                clients.Add(new WifiClient
                {
                    Mac = fields[0],
                    Ip = fields.Length > 1 ? fields[1] : string.Empty,
                    Name = fields.Length > 2 ? fields[2] : string.Empty
                });
            }
            return clients;
        }

        public override string ToString()
        {
            return string.Join(" ", new[] { Name, Mac, Ip }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
