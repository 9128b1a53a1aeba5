/*
 * Builds USB connection settings from a dictionary. A parse failure is logged and null is returned
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using AndroidSupport.Transport;
using Utilities;

namespace Communication.Transport
{
	public class UsbSettingsCreator : ChannelSettingsFactory
	{
		public override IChannelInfo FactoryMethod(Dictionary<string, string> properties)
		{
			try
			{
				return UsbProperties.ParseProperty(properties);
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
				return null;
			}
		}
	}
}
