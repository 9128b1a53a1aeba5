/*
 * WPF converter that maps a device state to a colour string: light grey for null or unavailable,
 * and a fixed ARGB blue for any other state.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NetInterfaces
{
    public class DeviceStateToColorConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is compared through ToString, so either the enum value or a string equal
            // to its name is matched.
            return value == null  ? "LightGray" :
                   value.ToString() == ComInterfaceState.unavailable.ToString() ? "LightGray" : "#FF1E93D5";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
