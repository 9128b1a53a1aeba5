namespace Controllers.GnssModem
{
    /// <summary>
    /// State of one of the receiver's Bluetooth ports (IGnssModem.BltPorts); no member is read
    /// yet.
    /// </summary>
    public struct BltPortState
    {
    }
}
