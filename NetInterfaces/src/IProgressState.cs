/*
 * Describes download progress state: a percentage, status text, the last error, and a settable
 * cancellation flag.
 */
using System;
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    public interface IProgressState
    {
        int Progress { get; set; }
        void UpdateProgress(long bytesReceived, long totalBytesToReceive, int progressPercentage);
        bool IsDownloadingCanceled { get; set; }
        string ProgressInfo { get; set; }
        string ActionError { get; set; }
    }
}
