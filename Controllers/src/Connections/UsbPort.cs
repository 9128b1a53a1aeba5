/*
 * A USB-attached receiver identified by its device descriptor string. The constructor takes the
 * GNSS ID from the descriptor. Equality, hashing and sorting use the descriptor, and ConnectionSet
 * passes it on as the receiver ID.
 */
using System;
using System.Text.RegularExpressions;
using Communication;

namespace Controllers.Connections
{
	public class UsbPort : IPort, IComparable, System.Collections.Generic.IEqualityComparer<UsbPort>
	{
		static readonly Regex descMask = new Regex(@"(USB\\VID_1A46&PID_0000\\)([a-zA-Z0-9]+)$");

		public UsbPort(string descriptor)
		{
			// With the fixed prefix, group 2 is the trailing alphanumeric part, e.g.
			// "USB\VID_1A46&PID_0000\ABC123" gives "ABC123"; any other descriptor is used whole as
			// the ID.
			var match = descMask.Match(descriptor);
			if (match.Success)
				GnssId = match.Groups[2].Value; // Main part of device ID
			else
				GnssId = descriptor;
			Descriptor = descriptor;
		}

		public string Descriptor
		{
			get;
			private set;
		}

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
			get { return "Usb Port"; }
		}

		public string GnssId
		{
			get;
			set;
		}

		public string Manufacturer
		{
			get { return "Dravirix GNSS"; }
		}

		public string Name
		{
			get;
			set;
		}

		public ConnectionChannelType Type
		{
			get { return ConnectionChannelType.USB; }
		}
		public ConnectionSet ConnectionSet
		{
			get
			{
				var conSet = new UsbConnectionSet();
				conSet.Properties["UsbReceiverId"] = Descriptor;
				return conSet;
			}
		}

		public string GnssModel { get; set; }

		public int CompareTo(object obj)
		{
			var port = obj as UsbPort;
			// A null argument or an empty descriptor counts as equal; otherwise the other
			// descriptor is compared against this one.
			if (port == null || string.IsNullOrEmpty(port.Descriptor)) return 0;
			if (port.Descriptor == Descriptor) return 0;
			return port.Descriptor.CompareTo(Descriptor);
		}

		public override string ToString()
		{
			return GnssId;
		}

		public bool ValidatePort()
		{
			return true;
		}

		public bool Equals(UsbPort x, UsbPort y)
		{
			return x.Descriptor == y.Descriptor;
		}

		public int GetHashCode(UsbPort obj)
		{
			return obj.Descriptor == null ? 0 : obj.Descriptor.GetHashCode();
		}
	}
}
