/*
 * Adds three settable flags and its own ErrorMessage to FileLoadStatus.
 */
using Utilities;

namespace NetInterfaces
{
    public class FwUploadStatus : FileLoadStatus, IFwUploadStatus
    {
        public bool IsWaiting { get; set; }

        public bool IsUploading { get; set; }
        public bool IsRebooting { get; set; }

        /// <summary>
        /// References typed as FileLoadStatus still read the base ErrorMessage.
        /// </summary>
        public new string ErrorMessage { get; set; }
    }
}
