/*
 * A serializable TCP endpoint for a receiver, with address, port, logical port, password and
 * SSL/raw flags that the GNSS flow saves in the recent-connections list. Each ConnectionSet read
 * builds a new TcpConnectionSet from the current values, with the flags stored as "True" or
 * "False". Ports sort and print by address. Validation accepts a literal IP or a host name that
 * resolves.
 */
using System;
using System.Net;
using Communication;

namespace Controllers.Connections
{
	[Serializable]
	public class TcpPort : IPort, IComparable
	{
		public TcpPort()
		{
		}

		public string Address { get; set; }

		public string Port { get; set; }

		public string Password { get; set; }

		public string LogicalPort { get; set; }

		public bool Ssl { get; set; }

		public bool Raw { get; set; }

		#region IPort Members

		public string BltAddress
		{
			get { return string.Empty; }
		}

		public string BltName
		{
			get { return string.Empty; }
		}

		public string Description
		{
			get { return "Tcp Port"; }
		}

		public string GnssId { get; set; }

		public string Manufacturer
		{
			get { return "Dravirix GNSS"; }
		}

		public string Name { get; set; }

		public ConnectionChannelType Type
		{
			get { return ConnectionChannelType.TCP; }
		}

		public ConnectionSet ConnectionSet
		{
			get
			{
				var conSet = new TcpConnectionSet();
				conSet.Properties[Communication.Constants.AddressProperty] = Address;
				conSet.Properties[Communication.Constants.PortProperty] = Port;
				conSet.Properties[Communication.Constants.LogicalPortProperty] = LogicalPort;
				conSet.Properties[Communication.Constants.PasswordProperty] = Password;
				conSet.Properties[Communication.Constants.SslProperty] = Ssl.ToString();
				conSet.Properties[Communication.Constants.RawProperty] = Raw.ToString();
				return conSet;
			}
		}

		#endregion

		/// <summary>
		/// A null argument or an empty address counts as equal. Otherwise the other's address is
		/// compared against this one, so with this "a" and other "b" the result is positive and "a"
		/// sorts after "b".
		/// </summary>
		public int CompareTo(object obj)
		{
			var port = obj as TcpPort;
			if (port == null || string.IsNullOrEmpty(port.Address)) return 0;
			return port.Address == Address ? 0 : port.Address.CompareTo(Address);
		}

		public string GnssModel { get; set; }

		public override string ToString()
		{
			return Address;
		}

		public bool ValidatePort()
		{
			try
			{
				IPAddress ip;
				// A literal IP address skips the DNS lookup. Any exception, such as a null address
				// or a host that does not resolve, is logged and turns into false.
				return (IPAddress.TryParse(Address.Trim(), out ip) ||
				        Dns.GetHostAddresses(Address.Trim()).Length > 0);
			}
			catch (Exception e)
			{
				Utilities.Logger.TraceError(e);
				return false;
			}
		}
	}
}
