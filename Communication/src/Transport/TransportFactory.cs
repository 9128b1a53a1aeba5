/*
 * Picks a transport creator from the runtime type of the settings and asks it to build the
 * transport. Unrecognised settings types yield null, and an exception while building is logged and
 * also yields null, so callers must check the result.
 */
using System;
using Utilities;

namespace Communication.Transport
{
    public abstract class TransportFactory
    {
        public abstract TransportBase FactoryMethod(IChannelInfo settings);

        public static TransportBase CreateTransport(IChannelInfo settings)
        {
            TransportFactory factory = null;
            // The is checks run in this order, so the first type that matches wins.
            if (settings is SerialProperties)
            {
                factory = new SerialTransportCreator();
            }
            else if (settings is TcpProperties)
            {
                factory = new TcpTransportCreator();
            }
            else if (settings is UsbProperties)
            {
                factory = new UsbTransportCreator();
            }  
            else if (settings is CanProperties)
            {
                factory = new CanTransportCreator();
            } 

            try
            {
                if (factory != null)
                    return factory.FactoryMethod(settings);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            return null;
        }
    }
}
