using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NetInterfaces;
using Utilities;

namespace Gnss.Messages
{
    /// <summary>
    /// A correction message set (SetType) as its label lists it: "1003,1006(10)" is message 1003
    /// at the set's period and 1006 every 10 seconds.
    /// </summary>
    public class OutMsgSet
    {
        private static readonly Regex _item = new Regex(@"^([A-Za-z0-9]+)(?:\((\d+(?:\.\d+)?)\))?$");

        private readonly List<OutMsg> _messages;

        public OutMsgSet(SetType type)
        {
            Type = type;
            Name = type.ToString().ToUpperInvariant();
            Description = type.GetLocalizedDescription();
            _messages = type == SetType.None ? new List<OutMsg>() : ParseLabel(Description, GetMessageType(type));
        }

        public SetType Type { get; }

        /// <summary>
        /// The SetType name in upper case, e.g. "RTK_RTCM3_GDMIN"; "NONE" for the empty set.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The label of the set: its messages.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Traffic in bits per second at a period of 1 s; messages with a fixed rate count once
        /// per their rate.
        /// </summary>
        public int SetMaxLength
        {
            get
            {
                return (int)_messages.Sum(m => m.IsDefaultRate ? m.Length : m.Length / m.RateDub);
            }
        }

        /// <summary>
        /// True when messages hold exactly this set: the same messages, the fixed-rate ones at
        /// their rates and all others at one common rate, which is given as period. The empty set
        /// matches an empty list with period 1.
        /// </summary>
        public bool Compare(IEnumerable<OutMsg> messages, out double period)
        {
            period = 1;
            var output = (messages ?? Enumerable.Empty<OutMsg>()).ToList();
            if (output.Count != _messages.Count) return false;
            if (output.Count == 0) return true;

            double? common = null;
            foreach (var msg in _messages)
            {
                var found = output.FirstOrDefault(o => o.Type == msg.Type && o.MsgID == msg.MsgID);
                if (found == null) return false;
                if (!msg.IsDefaultRate)
                {
                    if (Math.Abs(found.RateDub - msg.RateDub) > 1e-9) return false;
                    continue;
                }
                if (common == null) common = found.RateDub;
                else if (Math.Abs(common.Value - found.RateDub) > 1e-9) return false;
            }

            period = common ?? 1;
            return true;
        }

        /// <summary>
        /// The message list for an "em" of this set, e.g.
        /// "{/msg/rtcm3/1003:1,/msg/rtcm3/1006:10}" for period "1".
        /// </summary>
        public string BuildCustomRequest(string period)
        {
            return "{" + string.Join(",", _messages.Select(m =>
                $"/msg/{m.Type}/{m.MsgID}:{(m.IsDefaultRate ? period : m.DefaultRate)}")) + "}";
        }

        private static MessageType GetMessageType(SetType type)
        {
            var name = type.ToString();
            if (name.Contains("rtcm3")) return MessageType.rtcm3;
            if (name.Contains("rtcm")) return MessageType.rtcm;
            if (name.Contains("cmr")) return MessageType.cmr;
            if (name.Contains("nmea")) return MessageType.nmea;
            return MessageType.telneren;
        }

        private static List<OutMsg> ParseLabel(string label, MessageType type)
        {
            var result = new List<OutMsg>();
            foreach (var part in (label ?? string.Empty).Split(','))
            {
                var match = _item.Match(part.Trim());
                if (!match.Success) continue;
                var fixedRate = match.Groups[2].Success;
                var rate = fixedRate ? match.Groups[2].Value : "1";
                result.Add(new OutMsg
                {
                    Type = type,
                    MsgID = match.Groups[1].Value,
                    Rate = rate,
                    DefaultRate = rate,
                    IsDefaultRate = !fixedRate
                });
            }
            return result;
        }
    }
}
