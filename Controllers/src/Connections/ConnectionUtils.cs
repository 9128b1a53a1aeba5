using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Communication;
using Communication.Transport;
using Utilities;

namespace Controllers.Connections
{
    /// <summary>
    /// Finds the local ports (serial ports through WMI, receivers on the old USB driver) and turns
    /// saved settings into the channel description a transport is made from. Windows only.
    /// </summary>
    public static class ConnectionUtils
    {
        /// <summary>
        /// Every Plug and Play device whose name carries a COM port, e.g. "USB Serial Port
        /// (COM7)", with the properties ComPort reads. Empty when WMI cannot be asked.
        /// </summary>
        public static List<ComPort> GetSerPorts()
        {
            var ports = new List<ComPort>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Caption, Description, DeviceID, PNPDeviceID, Manufacturer, Name, Service, HardwareID " +
                    "FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                {
                    foreach (ManagementBaseObject device in searcher.Get())
                    {
                        ports.Add(new ComPort(device.Properties));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            return ports;
        }

        /// <summary>
        /// One port per receiver present on the old USB driver, named by its device instance id.
        /// </summary>
        public static UsbPort[] GetUsbPorts()
        {
            try
            {
                UsbUtilities.GetAvailableDravirixOrTopconUsbReceivers();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            return UsbUtilities.PresentDevicesList.Keys.Select(id => new UsbPort(id)).ToArray();
        }

        /// <summary>
        /// Parses the set's properties for its channel type; throws when a required key is missing
        /// or malformed, and returns null for channel types no transport is made for.
        /// </summary>
        public static IChannelInfo ParseSettings(ConnectionSet set)
        {
            switch (set.ChannelType)
            {
                case ConnectionChannelType.SER:
                    return SerialProperties.ParseProperty(set.Properties);
                case ConnectionChannelType.TCPI:
                case ConnectionChannelType.TCP:
                    return TcpProperties.ParseProperty(set.Properties);
                case ConnectionChannelType.USB:
                    return UsbProperties.ParseProperty(set.Properties);
                case ConnectionChannelType.CAN:
                    return CanProperties.ParseProperty(set.Properties);
                default:
                    return null;
            }
        }
    }
}
