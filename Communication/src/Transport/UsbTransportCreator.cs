using System;
using Utilities;

namespace Communication.Transport
{

   public class UsbTransportCreator : TransportFactory
   {
       /// <summary>
       /// Settings that are not UsbProperties pass null to the constructor, which throws on
       /// properties.Id; the exception is logged and null is returned.
       /// </summary>
       public override TransportBase FactoryMethod(IChannelInfo settings)
       {
           TransportBase usbTransport = null;

           try
           {
               usbTransport = new UsbTransport(settings as UsbProperties);

               // Clearing usbTransport before returning keeps the finally block from disposing the
               // returned instance.
               var localUsbTransport = usbTransport;
               usbTransport = null;

               return localUsbTransport;
           }
           catch (Exception ex)
           {
               Logger.TraceError(ex);

               return null;
           }
           finally
           {
               if (usbTransport != null)
                   usbTransport.Dispose();
           }
       }
   }
}
