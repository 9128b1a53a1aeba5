using System.Collections.Generic;

namespace Gnss
{
    /// <summary>
    /// Basic receiver information read by IRcModel.GetInfoParamsAsync.
    /// </summary>
    public class ReceiverInfoParams
    {
        /// <summary>
        /// Number of files in the receiver's file system.
        /// </summary>
        public int FileCount { get; set; }

        /// <summary>
        /// Output list recorded by each log file port ('a' ... 'e'); an empty value means the
        /// port records nothing.
        /// </summary>
        public Dictionary<char, string> RecFiles { get; set; } = new Dictionary<char, string>();
    }
}
