/*
 * Binary message for data-link state: a Title, a Count byte and a Links list of LinkInfo entries,
 * plus a string helper for splitting delimited text.
 */
using System.Collections.Generic;

namespace DorvoTor.Messages
{
    public class DataLinkMessage : TelnerenMessageBin
    {
        public DataLinkMessage(string header, byte cs) : base(header, cs)
        {
        }

        public string Title { get; set; }
        public byte Count { get; set; }
        /// <summary>
        /// The list is created with the object, so callers can Add to it without a null check.
        /// </summary>
        public List<LinkInfo> Links { get; set; } = new List<LinkInfo>();

        /// <summary>
        /// Splits at the first ordinal match of delimiter: cuted gets the text before it, and the
        /// text after it is returned. For "a,b,c" and ",", cuted is "a" and "b,c" comes back, so
        /// repeated calls peel off one field each. With no match, cuted is empty and data comes
        /// back whole.
        /// </summary>
        public static string CutTo(string data, string delimiter, out string cuted)
        {
            var index = data.IndexOf(delimiter, System.StringComparison.Ordinal);
            if (index < 0)
            {
                cuted = "";
                return data;
            }

            cuted = data.Substring(0, index);
            return data.Substring(index + delimiter.Length);
        }
    }
}
