namespace NetInterfaces
{
    /// <summary>
    /// State of a connection channel (port). NotConnected is the same state as Disconnected.
    /// </summary>
    public enum ConnectionState
    {
        Unknown,
        Disconnected,
        Connected,
        Connecting,
        NotConnected = Disconnected
    }
}
