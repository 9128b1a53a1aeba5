/*
 * Holds a USB device id taken from a settings dictionary and formats it for display and
 * addressing. A missing id key raises an exception that names the USB connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LocalResources.Properties;

namespace Communication.Transport
{
	public class UsbProperties : IChannelInfo
	{
		public string Id { get; set; }

		public static UsbProperties ParseProperty(Dictionary<string, string> properties)
		{
			string id;
			try
			{
				if (!properties.TryGetValue(Constants.IdProperty, out id))
				{
					throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.NotValidProperty, Constants.IdProperty));
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.ConnectionSettingsParseError, Constants.UsbConnectionName, ex.Message));
			}
			return new UsbProperties { Id = id};
		}

		public string ChannelInfo
		{
			get { return "USB"; }
		}
		
		/// <summary>
		/// When the id has more than two backslash-separated parts, the third part is used, so
		/// "USB\VID_1\ABC" gives "USB:ABC". Otherwise the whole id is used.
		/// </summary>
		public string GetAddressString()
		{
			string requestId = Id;
			string[] splittedDescId = Id.Split('\\');
			if (splittedDescId.Length > 2)
			{
				requestId = splittedDescId[2];
			}
			return 						
				string.Format(CultureInfo.InstalledUICulture, "USB:{0}", requestId);
		}
	}
}
