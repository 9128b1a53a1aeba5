using System.IO;

namespace Gnss
{
    /// <summary>
    /// A file in the receiver's file system (/log).
    /// </summary>
    public class TelnerenFile
    {
        /// <summary>
        /// File name with its extension, e.g. "rtpk_1.json".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Extension of Name with its dot (".json"); empty when it has none.
        /// </summary>
        public string Extension => Path.GetExtension(Name ?? string.Empty);

        public bool IsHidden { get; set; }

        public TelnerenFileState State { get; set; }
    }
}
