namespace Communication.Transport
{
    /// <summary>
    /// Parsed settings of one channel (serial, TCP, USB, CAN); the factory picks the transport
    /// from the runtime type.
    /// </summary>
    public interface IChannelInfo
    {
        /// <summary>
        /// Text shown for the channel, e.g. "COM3:115200, Handshake:True".
        /// </summary>
        string ChannelInfo { get; }

        /// <summary>
        /// Address in the "TYPE:address:..." form used to identify the channel.
        /// </summary>
        string GetAddressString();
    }
}
