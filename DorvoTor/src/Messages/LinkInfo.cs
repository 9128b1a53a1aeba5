/*
 * Value type of text fields describing one data link, all null until set, with one derived display
 * string.
 */
namespace DorvoTor.Messages
{
    public struct  LinkInfo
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
        /// Joins QualityPersents and Other with a comma and trims trailing commas. "95" with a null
        /// Other gives "95", while a null QualityPersents with "x" keeps the leading comma as ",x".
        /// </summary>
        public string Quality { get { return string.Join(",", QualityPersents, Other).TrimEnd(','); } }
    }
}
