/*
 * WPF converter that shows "+" only when the state's text equals ComInterfaceState.on, and "-" for
 * null or any other state, including a plain string that differs.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NetInterfaces
{
    public class DeviceStateToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "-" : (value.ToString() == ComInterfaceState.on.ToString() ? "+" : "-");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
