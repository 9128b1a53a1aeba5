/*
 * Holds serial port settings and builds them from a string dictionary of connection settings.
 * ParseProperty reads the keys in a fixed order (port, parity, baud rate, data bits, stop bits,
 * RTS, driver) and stops at the first one that is missing or cannot be parsed, turning that
 * failure into a single connection-settings error. ChannelInfo and GetAddressString render the
 * settings as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using Utilities;
using LocalResources.Properties;

namespace Communication.Transport
{
    public class SerialProperties : IChannelInfo
    {
        /// <summary>
        /// These defaults are 8 data bits, one stop bit, 115200 baud, the zero value of Parity and
        /// the FtdiBus driver. They only matter for instances built directly, because ParseProperty
        /// requires and overwrites every one of them.
        /// </summary>
        private int _dataBits = 8;
        private StopBits _stopBits = StopBits.One;
        private int _baudRate = 115200;
        private Parity _parity;
        private SerialDriver _driver = SerialDriver.FtdiBus;

        public string Port { get; set; }

        public Parity Parity { get { return _parity; } set { _parity = value; } }

        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }

        public StopBits StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        public bool RtsEnable { get; set; }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public bool IsBlt { get; set; }

        public SerialDriver Driver
        {
            get { return _driver; }
            set { _driver = value; }
        }

        public static SerialProperties ParseProperty(Dictionary<string, string> properties)
        {
            var newSerialProperties = new SerialProperties();

            try
            {
                string portProperty;
                if (!properties.TryGetValue(Constants.PortProperty, out portProperty))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.PortProperty));
                newSerialProperties.Port = portProperty;

                string parityProperty;
                if (!properties.TryGetValue(Constants.ParityProperty, out parityProperty))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.ParityProperty));
                // Enum.Parse throws for text that matches no Parity name and also accepts numeric
                // text. Its exception falls into the catch below, just as a missing key does.
                newSerialProperties.Parity = (Parity)Enum.Parse(typeof(Parity), parityProperty);

                string baudRateProperty;
                int parsedBaudRate;
                // A value that is present but not numeric, such as "fast", fails int.TryParse and
                // is reported under the same key as a missing value.
                if (!properties.TryGetValue(Constants.BaudRateProperty, out baudRateProperty) || !int.TryParse(baudRateProperty, out parsedBaudRate))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.BaudRateProperty));
                newSerialProperties.BaudRate = parsedBaudRate;

                string dataBitsProperty;
                int parsedDataBits;
                if (!properties.TryGetValue(Constants.DataBitsProperty, out dataBitsProperty) || !int.TryParse(dataBitsProperty, out parsedDataBits))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.DataBitsProperty));
                newSerialProperties.DataBits = parsedDataBits;

                string stopBitsProperty;
                if (!properties.TryGetValue(Constants.StopBitsProperty, out stopBitsProperty))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.StopBitsProperty));
                newSerialProperties.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stopBitsProperty);

                string rtsEnableProperty;
                bool parsedRts;
                if (!properties.TryGetValue(Constants.RtsEnableProperty, out rtsEnableProperty) || !bool.TryParse(rtsEnableProperty, out parsedRts))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.RtsEnableProperty));
                newSerialProperties.RtsEnable = parsedRts;

                string driver = string.Empty;
                SerialDriver parsedDriver = SerialDriver.FtdiBus;
                // Enum.TryParse also accepts numeric text. On failure the FtdiBus initial value is
                // never used, because the exception is thrown instead.
                if (!properties.TryGetValue(Constants.DriverProperty, out driver) || !Enum.TryParse<SerialDriver>(driver, out parsedDriver))
                    throw new Exception(string.Format(
                        CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.DriverProperty));
                newSerialProperties.Driver = parsedDriver;
            }
            catch (Exception ex)
            {
                // Every failure above is rewrapped here with the serial connection name and the
                // inner message. The original exception is not attached, so callers lose its type
                // and stack trace.
                throw new Exception(string.Format(
                    CultureInfo.CurrentCulture, Resources.ConnectionSettingsParseError, Constants.SerialConnectionName, ex.Message));
            }

            return newSerialProperties;
        }

        public string ChannelInfo
        {
            get
            {
                // For example, port COM3 at 115200 with RtsEnable true gives "COM3:115200,
                // Handshake:True".
                return string.Format(CultureInfo.CurrentCulture, "{0}:{1}, Handshake:{2}", Port, BaudRate, RtsEnable);
            }
        }

        public string GetAddressString()
        {
            // The same example gives "Serial:COM3:115200". Number formatting here follows the
            // installed UI culture rather than the current culture.
            return string.Format(CultureInfo.InstalledUICulture, "Serial:{0}:{1}", Port, _baudRate);
        }
    }
}
