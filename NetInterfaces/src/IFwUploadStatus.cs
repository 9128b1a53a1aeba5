namespace NetInterfaces
{
    /// <summary>
    /// Progress of a firmware upload: the transfer plus the phase of the device.
    /// </summary>
    public interface IFwUploadStatus : IFileLoadStatus
    {
        bool IsWaiting { get; set; }
        bool IsUploading { get; set; }
        bool IsRebooting { get; set; }
        string ErrorMessage { get; set; }
    }
}
