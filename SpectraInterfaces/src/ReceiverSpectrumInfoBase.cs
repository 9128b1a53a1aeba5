/*
 * Holds a receiver's identity, hardware and location details as plain settable properties behind
 * IReceiverSpectrumInfo, and derives a single display string for its position.
 */
using System;

namespace SpectraInterfaces
{
	public class ReceiverSpectrumInfoBase : IReceiverSpectrumInfo
	{
		public ReceiverSpectrumInfoBase()
		{

		}

		public string name
		{
			get;
			set;
		}
		public string receiver_id
		{
			get;
			set;
		}
		public string model
		{
			get;
			set;
		}
		public string vendor
		{
			get;
			set;
		}

		public string fw_version
		{
			get;
			set;
		}
		public string board_ver
		{
			get;
			set;
		}
		public int hw
		{
			get;
			set;
		}
		public string serial
		{
			get;
			set;
		}
		public double lat
		{
			get;
			set;
		}

		public double lon
		{
			get;
			set;
		}

		public double alt
		{
			get;
			set;
		}
		public string Position
		{
			get
			{
				// Each coordinate is rounded to two decimals and formatted with the invariant
				// culture, so the decimal separator is always a dot; e.g. lat 55.7512, lon
				// 37.6184, alt 150 gives "55.75 37.62 150".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", Math.Round(lat, 2), Math.Round(lon, 2), Math.Round(alt, 2));
			}
		}
	}
}
