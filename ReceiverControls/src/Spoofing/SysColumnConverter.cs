namespace ReceiverControls.Spoofing
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using C1.WPF.FlexGrid;
	using DorvoTor.Enums;
	using NetInterfaces;

	/// <summary>
	/// Turns a boxed byte into SatSystemSpoofEnum for display, passing null through; any other
	/// boxed type fails the unboxing cast, and ConvertBack returns the value unchanged.
	/// </summary>
	public class SysColumnConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return value;
			}

			return (SatSystemSpoofEnum)(byte)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
