namespace Communication.Transport
{
    public class TcpTransportCreator : TransportFactory
    {
        /// <summary>
        /// Settings with SSL on give a TLS client, the others a plain TCP client. Nothing is
        /// connected here.
        /// </summary>
        public override TransportBase FactoryMethod(IChannelInfo settings)
        {
            var properties = (TcpProperties) settings;
            return properties.Ssl ? new TcpSslTransport(properties) : new TcpTransport(properties);
        }
    }
}
