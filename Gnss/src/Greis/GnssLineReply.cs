/*
 * Wraps one raw receiver line and splits its body into a comment tag and a value. The body has the
 * form %tag%value. It is decoded as UTF-8 and matched again on every property read.
 */
using DorvoTor;
using System.Text;
using System.Text.RegularExpressions;

namespace Gnss.Greis
{
    public class GnssLineReply : IGreisLineReply
    {
        /// <summary>
        /// The first group is greedy, so the tag runs to the last percent sign: "%a%b%c" gives tag
        /// "a%b" and value "c", and "%id%" gives value "".
        /// </summary>
        private static readonly Regex _valuetMask = new Regex("%(.*)%(.+)*");
        private RawGnss _raw;

        public string RawLine { get { return Encoding.UTF8.GetString(_raw.Raw); } }

        public GnssLineReply(RawGnss raw)
        {
            _raw = raw;
        }

        private Match _valMatch { get { return _valuetMask.Match(Encoding.UTF8.GetString(_raw.Body)); } }

        public string Comment { get { return (_valMatch.Success && _valMatch.Groups.Count == 3) ? _valMatch.Groups[1].Value : string.Empty; } }

        public string Header { get { return _raw.Header; } }

        /// <summary>
        /// When there is no match, the full decoded Raw line is returned as the value, not just the
        /// body.
        /// </summary>
        public string Value { get { return (_valMatch.Success && _valMatch.Groups.Count == 3) ? _valMatch.Groups[2].Value : RawLine; } }
    }
}
