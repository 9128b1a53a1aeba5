using System;
using System.Linq;
using Gnss.Greis;
using NetInterfaces;

namespace Gnss
{
    /// <summary>
    /// Small helpers for receiver replies and positions.
    /// </summary>
    public static class RcUtils
    {
        /// <summary>
        /// Mean earth radius in metres.
        /// </summary>
        private const double EarthRadius = 6371000;

        /// <summary>
        /// Great-circle distance in metres between two points given in degrees.
        /// </summary>
        public static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {
            var fi1 = ToRad(lat1);
            var fi2 = ToRad(lat2);
            var dFi = ToRad(lat2 - lat1);
            var dLambda = ToRad(lon2 - lon1);
            var a = Math.Sin(dFi / 2) * Math.Sin(dFi / 2) +
                    Math.Cos(fi1) * Math.Cos(fi2) * Math.Sin(dLambda / 2) * Math.Sin(dLambda / 2);
            return 2 * EarthRadius * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Identity from the replies to GreisParamUtilities.MainInfoPacket (comments id, model,
        /// vendor, serial, main, board). A missing or refused reply leaves its field empty, so an
        /// empty ID means no receiver answered; never null.
        /// </summary>
        public static RcSettings GetStaticInfo(IGreisReply[] replies)
        {
            var info = new RcSettings
            {
                ID = Value(replies, "id"),
                Model = Value(replies, "model"),
                Serial = Value(replies, "serial"),
                FWVersion = Value(replies, "main"),
                BoardVer = Value(replies, "board")
            };
            if (Enum.TryParse(Value(replies, "vendor"), true, out Vendor vendor))
                info.Vendor = vendor;
            return info;
        }

        /// <summary>
        /// "{on,off}" (or "on,off") to its items, trimmed; blank text and "{}" give none.
        /// </summary>
        public static string[] ListParse(string list)
        {
            if (string.IsNullOrWhiteSpace(list)) return new string[0];
            var text = list.Trim();
            if (text.StartsWith("{") && text.EndsWith("}"))
                text = text.Substring(1, text.Length - 2);
            if (string.IsNullOrWhiteSpace(text)) return new string[0];
            return text.Split(',').Select(i => i.Trim()).ToArray();
        }

        private static double ToRad(double deg)
        {
            return deg * Math.PI / 180;
        }

        /// <summary>
        /// Text of the Ok reply with this comment, trimmed of blanks and quotes; empty otherwise.
        /// </summary>
        private static string Value(IGreisReply[] replies, string comment)
        {
            var reply = replies?.FirstOrDefault(r => r != null && r.Comment == comment);
            if (reply == null || !reply.Ok || reply.Reply == null) return string.Empty;
            return reply.Reply.Trim().Trim('"');
        }
    }
}
