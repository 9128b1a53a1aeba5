/*
 * Holds a connection's identity, protocol, enabled flag and string-keyed channel properties, and
 * supplies default property dictionaries for the serial, TCP, CAN, remote and USB channels.
 * Subclasses pick the channel by overriding ChannelType and GetDictionary. Properties calls
 * GetDictionary on first read when no dictionary was assigned. CopySettings builds a fresh
 * instance of the runtime type and fills it through CopySettingProperties, and ToString formats a
 * short channel summary from the properties.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using NetInterfaces;
using static NetInterfaces.CanXmlUtilities;
using Utilities;

namespace Communication {
    /// <summary>
    /// Base settings for a connection. The plain base reports a serial channel and fills its
    /// properties with the serial defaults.
    /// </summary>
    public class ConnectionSet : EditedSettings
    {
        private UUID _uuid;

        #region public property

        public UUID uuid {
            get { return _uuid; }
            set { _uuid = value; }
        }

        private string _name;
        /// <summary>
        /// A new set defaults to the GNSS protocol and starts enabled.
        /// </summary>
        private ConnectionProtocolType _protocolType = ConnectionProtocolType.GNSS;
        private bool _enabled = true;

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public virtual ConnectionChannelType ChannelType {
            get { return ConnectionChannelType.SER; }
        }

        public ConnectionProtocolType ProtocolType {
            get { return _protocolType; }
            set { _protocolType = value; }
        }

        public bool Enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }

        private Dictionary<string, string> _properties;

        public Dictionary<string, string> Properties {
            get {
                // Filled lazily so that a subclass override decides the defaults; assigning null
                // makes the next read build them again.
                if (_properties == null) {
                    _properties = GetDictionary();
                }
                return _properties;
            }

            set { _properties = value; }
        }

        #endregion

        public virtual Dictionary<string, string> GetDictionary()
        {
            return GetSerDictionary();
        }

	    public override EditedSettings CopySettings() {
	        // Activator needs a public parameterless constructor on the runtime type, so a
	        // subclass without one makes this throw.
	        return CopySettingProperties((ConnectionSet) System.Activator.CreateInstance(GetType())) as ConnectionSet;
	    }

	    public override string ToString() {
	        string channelInfo = string.Empty;
            // Example: SER with the serial defaults gives "SER COM1 115200". Channels without a
            // case, such as CAN or REMOTE, get an empty info part, and a missing key throws
            // KeyNotFoundException.
            switch (ChannelType)
            {
                case ConnectionChannelType.TCPI:
                case ConnectionChannelType.TCP:
                    channelInfo = Properties[Constants.AddressProperty] + " " +Properties[Constants.PortProperty];
                    break;
                case ConnectionChannelType.SER:
                    channelInfo = Properties[Constants.PortProperty] + " " + Properties[Constants.BaudRateProperty];
                    break;
                case ConnectionChannelType.USB:
                    channelInfo = Properties[Constants.IdProperty];
                    break;
            }

            string result = string.Format(CultureInfo.CurrentCulture,"{0} {1}", ChannelType, channelInfo);
            return result;
        }

        /// <summary>
        /// Enum and bool defaults are stored as their ToString names, for example "None", "One" and
        /// "True".
        /// </summary>
        public static Dictionary<string, string> GetSerDictionary()
        {
            return new Dictionary<string, string>
                       {
                           {Constants.PortProperty, "COM1"},
                           {Constants.ParityProperty, Parity.None.ToString()},
                           {Constants.BaudRateProperty, "115200"},
                           {Constants.DataBitsProperty, "8"},
                           {Constants.StopBitsProperty, StopBits.One.ToString()},
                           {Constants.RtsEnableProperty, true.ToString()},
                           {Constants.DriverProperty, SerialDriver.ACleanCom.ToString()},
                       };
        }


        /// <summary>
        /// Address, port, logical port and password start empty, and both flags are stored as
        /// "False".
        /// </summary>
        public static Dictionary<string, string> GetTcpDictionary()
        {
            return new Dictionary<string, string>
                       {
                           {Constants.AddressProperty, string.Empty},
                           {Constants.PortProperty, string.Empty},
                           {Constants.LogicalPortProperty, string.Empty},
                           {Constants.PasswordProperty, string.Empty},
                           {Constants.SslProperty, false.ToString()},
                           {Constants.RawProperty, false.ToString()},
                       };
        }

        /// <summary>
        /// The Ids entry holds one id record serialized to an XML string, with in and out ids of
        /// 1792 and in and out counts of 8.
        /// </summary>
        public static Dictionary<string, string> GeCanDictionary() {
            var dict = new Dictionary<string, string>();
           
            dict.Add(Constants.CanChannelNumberProperty, string.Empty);
            dict.Add(Constants.CanBaudRate,"250K");
            dict.Add(Constants.CanExtMessage, false.ToString());
            dict.Add(Constants.CanErrMessage, false.ToString());
            dict.Add(Constants.CanRemReqMessage, false.ToString());
            dict.Add(Constants.IDS, CanXmlUtilities.SerializeToXmlString(new CanIdContent[] { new CanIdContent() {
                OutId = "1792", InId ="1792", InCount ="8", OutCount ="8" }}));

            return dict;
        }

        public static Dictionary<string, string> GeRemoteDictionary()
        {
            // The uuid entry is the string form of a newly constructed UUID, and the protocol
            // defaults to GNSS.
            var dict = new Dictionary<string, string> {{Constants.UUIDProperty, new UUID().ToString()}};
            dict.Add(Constants.ProtocolType, ConnectionProtocolType.GNSS.ToString());
            dict.Add(Constants.INFO, string.Empty);
            return dict;
        }

        /// <summary>
        /// The receiver id starts empty, which makes ToString print "USB " with nothing after it.
        /// </summary>
        public static Dictionary<string, string> GetUsbDictionary() {
            return new Dictionary<string, string>
                       {
                           {Constants.IdProperty, string.Empty},
                       };
        }
    }
}
