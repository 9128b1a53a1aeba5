/*
 * Wraps one serial-port record read through System.Management and derives connection details from
 * its raw properties each time they are read. The service name decides the driver kind. The driver
 * kind in turn decides the converter suffix on the description, where the GNSS ID comes from and
 * the default baud rate. The first read of ConnectionSet fixes system name, COM port, driver and
 * baud rate into a cached SerConnectionSet. Ports compare, hash and match for equality by their
 * COM name alone.
 */
using System;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Communication;
using Utilities;

namespace Controllers.Connections
{
	public class ComPort : IPort, IComparable, System.Collections.Generic.IEqualityComparer<ComPort>
	{
		/// <summary>
		/// Captures the first COM name in the Name property, e.g. "USB Serial Port (COM7)" gives
		/// "COM7".
		/// </summary>
		readonly Regex regexPortName = new Regex(@"(COM\d+)");
		private readonly PropertyDataCollection _properties;
		readonly Regex ftdiConv = new Regex(@"^FTDIBUS\\VID_0403\+PID_6011\+FTVNGMH3(\w+)\\0000$");
		/// <summary>
		/// Matched against the first hardware ID; group 1 is whatever follows "PID_", which PID
		/// returns and Driver compares with "0006".
		/// </summary>
		readonly Regex ftdiPid = new Regex(@"^FTDIBUS\\COMPORT&VID_1A46&PID_(\w+)$");
		/// <summary>
		/// Matched against the second hardware ID when it ends in "MI_0" plus one digit; group 1
		/// holds that two-digit interface number for FtdiConverter.
		/// </summary>
		readonly Regex ftdiHardId = new Regex(@"^.+\\.*&.*&MI_(0\d)$");
		private string _gnssId;
		/// <summary>
		/// Built on the first ConnectionSet read and reused afterwards.
		/// </summary>
		private ConnectionSet _set;

		public ComPort(PropertyDataCollection port)
		{
			_properties = port;
		}

		public string Caption
		{
			get { return _properties["Caption"].Value.ToString().Trim(); }
		}

		public string Description
		{
			get
			{
				// Only FTDI-driver ports with a recognised interface get a suffix, e.g. the base
				// text plus " (B)" for interface 01.
				if (!string.IsNullOrEmpty(FtdiConverter)) return _properties["Description"].Value.ToString().Trim() + 
					" (" + FtdiConverter + ")";
				return _properties["Description"].Value.ToString().Trim();
			}
		}

		public virtual string DeviceID
		{
			get { return _properties["DeviceID"].Value.ToString().Trim(); }
		}

		public string PNPDeviceID
		{
			get { return _properties["PNPDeviceID"].Value.ToString().Trim(); }
		}

		public string Manufacturer
		{
			get
			{
				// Manufacturer and Service may be null in the record, so null reads as an empty
				// string.
				if (_properties["Manufacturer"].Value == null) return string.Empty;
				return _properties["Manufacturer"].Value.ToString().Trim();
			}
		}

		public string Name
		{
			get { return _properties["Name"].Value.ToString().Trim(); }
		}

		public string Service
		{
			get { return _properties["Service"].Value == null ? string.Empty : _properties["Service"].Value.ToString(); }
		}

		public string[] HardwareID
		{
			get { return _properties["HardwareID"].Value as string[]; }
		}

		public string PID
		{
			get
			{
				// Empty when there are no hardware IDs or the first one does not match the PID
				// pattern.
				if (HardwareID == null || HardwareID.Length == 0) return string.Empty;
				var matchFtdiPid = ftdiPid.Match(HardwareID[0]);
				if (!matchFtdiPid.Success || matchFtdiPid.Groups.Count != 2) return string.Empty;
				return matchFtdiPid.Groups[1].Value;
			}
		}

		public virtual SerialDriver Driver
		{
			get
			{
				
				// Order matters: "jgusbser" contains "usbser", so the Jungo check must come first
				// or Jungo ports would read as OS default USB. The FTDI case needs the exact
				// service name, and PID "0006" separates multi-port adapters from single ones.
				if (Service.Contains("jgusbser")) return SerialDriver.JungoUsb;
				if (Service.Contains("usbser")) return SerialDriver.OsDefaultUsb;
				if (Service.Contains("BTH")) return SerialDriver.BluetoothSerial;
				if (Service == "FTSER2K")
				{
					if (PID == "0006") return SerialDriver.FtdiMultiPort;
					return SerialDriver.Ftdi;
				}
				return SerialDriver.Unknown;
			}
		}

		public string BltAddress { get; set; }

		public string BltName { get; set; }

		public string GnssId
		{
			get
			{
			 // For Jungo USB ports the ID is the last backslash-separated segment of DeviceID, and
			 // a value set through the setter is not returned; other drivers return what was last
			 // set.
			 if (Driver == SerialDriver.JungoUsb)
					return DeviceID.Split('\\').LastOrDefault();
				return _gnssId;
			}
			set { _gnssId = value; }
		}

		public string FtdiConverter
		{
			get
			{
				if (Driver != SerialDriver.Ftdi) return string.Empty;
				// Needs exactly two hardware IDs; the interface number of the second maps 00 to "A
				// - GNSS", 01 to "B", 02 to "C" and 03 to "D", e.g. "...&MI_02" gives "C".
				if (HardwareID == null || HardwareID.Length != 2) return string.Empty;
				var hardwareId = HardwareID[1];
				if (!ftdiHardId.IsMatch(hardwareId)) return string.Empty;
				if (ftdiHardId.Match(hardwareId).Groups.Count !=2) return string.Empty;
				return
					ftdiHardId.Match(hardwareId)
						.Groups[1].Value.Replace("00", "A - GNSS")
						.Replace("01", "B")
						.Replace("02", "C")
						.Replace("03", "D");
			}
		}


		public virtual string Port
		{
			get
			{
				// Returns an empty string when Name holds no COM name.
				var match = regexPortName.Match(Name);
				string port = "";
				if (match.Success)
				{
					port = match.Groups[1].ToString();
				}
				return port;
			}
		}

		public ConnectionSet ConnectionSet
		{
			get
			{
				// Built once, so later changes to port, driver or description do not reach the
				// cached set.
				if (_set == null)
				{
					_set = new SerConnectionSet { SystemName = Name };
					_set.Properties[Communication.Constants.PortProperty] = Port;
					_set.Properties[Communication.Constants.DriverProperty] = Driver.ToString();
                    _set.Properties[Communication.Constants.BaudRateProperty] = SetDefaultBaudRate().ToString();
				}
				return _set;
			}
		}

		public int SetDefaultBaudRate()
		{
			// Non-FTDI services get 115200. An FTDI port whose description contains "GNSS
			// Receiver" gets 1500000 on the single-port driver and 3000000 otherwise, which is the
			// multi-port case (PID 0006). Other FTDI ports fall back to 115200.
			if (Service != "FTSER2K")
				return 115200;
			// ftdi
            if (Description.Contains("GNSS Receiver"))
            {
                return Driver == SerialDriver.Ftdi ? 1500000 : 3000000;
			}
			return 115200;
        }

		public string GnssModel { get; set; }
		public ConnectionChannelType Type
		{
			get { return ConnectionChannelType.SER; }
		}

		public int CompareTo(object obj)
		{
			// A null or non-ComPort argument returns -1. Numbers are compared as other against
			// this: with this COM3 and other COM10, 10.CompareTo(3) = 1, so higher COM numbers
			// come first in a sort.
			var port = obj as ComPort;
			if (port == null) return -1;
			if (port.Port == Port) return 0;
			int portNumber = GetPortNumber(port.Port);
			int thisPortNumber = GetPortNumber(Port);
			return portNumber.CompareTo(thisPortNumber);
		}

		private static int GetPortNumber(string port)
		{
			int res;
			// TrimStart strips any leading 'C', 'O' or 'M' characters, so "COM12" gives 12; an
			// empty or non-numeric remainder gives -1.
			if (int.TryParse(port.TrimStart("COM".ToCharArray()), out res)) return res;
			return -1;
		}

		public bool Equals(ComPort x, ComPort y)
		{
			// Equality and hash use only Port, so two records naming the same COM port count as
			// duplicates.
			return x.Port == y.Port;
		}

		public int GetHashCode(ComPort obj)
		{
			return obj.Port.GetHashCode();
		}

		public bool ValidatePort()
		{
			return true;
		}
	}
}
