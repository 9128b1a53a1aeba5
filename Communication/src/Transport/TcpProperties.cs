/*
 * Turns a settings dictionary into TCP connection details and formats them for display and
 * addressing. ParseProperty requires the address, logical port, password and SSL keys. The port
 * and raw keys are optional. Any failure inside ParseProperty is rethrown as one exception whose
 * message names the TCP connection and the inner error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using AndroidSupport.Transport;
using Utilities;

namespace Communication.Transport
{
	public class TcpProperties : IChannelInfo
	{
		string _address;
		int _port;
		string _logicalPort;
		string _password;

		public string Address
		{
			get { return _address; }
			private set { _address = value; }
		}

		public int Port
		{
			get { return _port; }
			private set { _port = value; }
		}

		public string LogicalPort
		{
			get { return _logicalPort; }
			private set { _logicalPort = value; }
		}

		public string Password
		{
			get { return _password; }
			private set { _password = value; }
		}
		public bool Raw { get; private set; }
		public bool Ssl { get; set; }
		/// <summary>
		/// The dictionary itself must not be null. A null dictionary throws inside the try and is
		/// reported as a parse error.
		/// </summary>
		public static TcpProperties ParseProperty(Dictionary<string, string> properties)
		{
			var connection = new TcpProperties();
			try
			{
				string stringValue;
				properties.TryGetValue(Constants.PortProperty, out stringValue);
				// A missing or non-numeric port leaves _port at 0, because TryParse writes 0 on
				// failure.
				int.TryParse(stringValue, out connection._port);
				if (!properties.TryGetValue(Constants.AddressProperty, out connection._address))
				{
					throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.NotValidProperty, Constants.AddressProperty));
				}
				if (!properties.TryGetValue(Constants.LogicalPortProperty, out connection._logicalPort))
				{
					throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.NotValidProperty, Constants.LogicalPortProperty));
				}
				if (!properties.TryGetValue(Constants.PasswordProperty, out connection._password))
				{
					throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.NotValidProperty, Constants.PasswordProperty));
				}
				string rawString;
				// A missing or empty raw value means false. Any other text goes to bool.Parse, so
				// "yes" throws and becomes a parse error.
				if (!properties.TryGetValue(Constants.RawProperty, out rawString) || string.IsNullOrEmpty(rawString))
				{
					connection.Raw = false;
				}
				else
				{
					connection.Raw = bool.Parse(rawString);
				}
				string sslString;
				// The SSL key must exist but may be empty, and empty means off.
				if (!properties.TryGetValue(Constants.SslProperty, out sslString))
				{
					throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.NotValidProperty, Constants.SslProperty));
				}
				connection.Ssl = !string.IsNullOrEmpty(sslString) && Boolean.Parse(sslString);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.ConnectionSettingsParseError, Constants.TcpConnectionName, ex.Message));
			}
			return connection;
		}

		public string ChannelInfo
		{
			get
			{
				// Lists address, port and logical port, then the SSL property name with "on" or
				// "off".
				return string.Format(CultureInfo.CurrentCulture, "TCP {0}:{1}, {2}, {3}:{4}", Address, Port, LogicalPort, Constants.SslProperty, Ssl ? "on" : "off");
			}
		}
		
		/// <summary>
		/// Resolves the address through DNS and uses the first address returned. If the lookup
		/// raises SocketException, it falls back to the configured text. The password is the last
		/// field of the result.
		/// </summary>
		public string GetAddressString()
		{
			string addrStr = Address;
			try
			{
				IPHostEntry host = Dns.GetHostEntry(Address);
				if (host.AddressList.Length != 0)
				{
					addrStr = host.AddressList[0].ToString();
				}
			}
			catch (SocketException ex)
			{
				Logger.TraceError(ex);
			}
			return string.Format(CultureInfo.InvariantCulture, "TCP:{0}:{1}:{2}", addrStr, Port, Password);
		}
	}
}
