namespace Utilities
{
    /// <summary>
    /// Where Logger and ModemLogger send their messages; only File writes anything.
    /// </summary>
    public enum LogType
    {
        File,
        Mail
    }
}
