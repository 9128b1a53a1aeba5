/*
 * Holds a file transfer's byte counts and flags, with the two counts also shown in kilobytes.
 */
namespace NetInterfaces
{
    public class FileLoadStatus : IFileLoadStatus
    {
        public bool IsError { get; set; }
        public bool IsAborted { get; set; }
        public int FileLoaded { get; set; }
        public int FileLength { get; set; }
        /// <summary>
        /// Dividing by 1024.0 keeps the fraction: 1536 bytes gives 1.5, where integer division
        /// would give 1.
        /// </summary>
        public double FileLoadedKb { get { return FileLoaded / 1024.0; } }
        public double FileLengthKb { get { return FileLength / 1024.0; } }

    }
}
