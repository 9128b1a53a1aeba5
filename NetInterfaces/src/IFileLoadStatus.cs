namespace NetInterfaces
{
    /// <summary>
    /// Progress of a file transfer: byte counts and how it ended.
    /// </summary>
    public interface IFileLoadStatus
    {
        bool IsError { get; set; }
        bool IsAborted { get; set; }
        int FileLoaded { get; set; }
        int FileLength { get; set; }
        double FileLoadedKb { get; }
        double FileLengthKb { get; }
    }
}
