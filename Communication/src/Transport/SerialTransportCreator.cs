namespace Communication.Transport
{
    public class SerialTransportCreator : TransportFactory
    {
        /// <summary>
        /// The port is not opened here; settings that are not SerialProperties throw, and
        /// CreateTransport logs that and returns null.
        /// </summary>
        public override TransportBase FactoryMethod(IChannelInfo settings)
        {
            return new SerialTransport((SerialProperties) settings);
        }
    }
}
