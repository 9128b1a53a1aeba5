namespace Gnss
{
    /// <summary>
    /// Whether a receiver file is complete or still being written.
    /// </summary>
    public enum TelnerenFileState
    {
        Fixed,
        Recording
    }
}
