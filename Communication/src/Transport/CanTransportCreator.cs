namespace Communication.Transport
{
    public class CanTransportCreator : TransportFactory
    {
        public override TransportBase FactoryMethod(IChannelInfo settings)
        {
            return new CanTransport((CanProperties) settings);
        }
    }
}
