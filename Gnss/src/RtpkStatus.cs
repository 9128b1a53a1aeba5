namespace Gnss
{
    /// <summary>
    /// State of the receiver's RTPK processing.
    /// </summary>
    public class RtpkStatus
    {
        /// <summary>
        /// File being processed; empty when none.
        /// </summary>
        public string FileName { get; set; }
    }
}
