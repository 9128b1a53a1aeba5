/*
 * Describes data-link status as a list of per-link text records, plus a helper that splits text at
 * a delimiter.
 */
using System;
using System.Collections.Generic;

namespace DorvoTor
{
    public struct LinkInfo
    {
        public string DecoderIdType { get; set; }
        public string LinkId { get; set; }
        public string DecoderId { get; set; }
        public string StaionId { get; set; }
        public string LastMessage { get; set; }
        public string Messages { get; set; }
        public string CorrMessages { get; set; }
        public string QualityPersents { get; set; }
        public string Latency { get; set; }
        public string Other { get; set; }

        /// <summary>
        /// Joins the three fields with commas and trims trailing commas, so 95, empty, empty gives
        /// 95, while an empty middle field still leaves a double comma; null fields count as empty.
        /// </summary>
        public string Quality => string.Join(",", new[] { QualityPersents, Latency, Other }).TrimEnd(',');
    }

    public class DataLinkMessage : TelnerenMessageBin
    {
        public List<LinkInfo> Links { get; set; } = new List<LinkInfo>();

        public DataLinkMessage(string header, byte cs) : base(header, cs) { }

        public string Title { get; set; }
        public byte Count { get; set; }

        public static string CutTo(string data, string delimiter, out string cuted)
        {
            // Ordinal search for the first delimiter: data a;b;c with delimiter ; sets cuted to a
            // and returns b;c. Without a match, cuted is empty and data comes back whole.
            int ind = data.IndexOf(delimiter, StringComparison.Ordinal);
            if (ind >= 0)
            {
                cuted = data.Substring(0, ind);
                return data.Substring(ind + delimiter.Length);
            }
            cuted = "";
            return data;
        }
    }
}
