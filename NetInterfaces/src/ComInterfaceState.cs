namespace NetInterfaces
{
    /// <summary>
    /// State of a communication interface of the receiver (Bluetooth, serial port).
    /// Ready is the same state as on; Disconnected is the default.
    /// </summary>
    public enum ComInterfaceState
    {
        Disconnected,
        on,
        unavailable,
        Ready = on
    }
}
