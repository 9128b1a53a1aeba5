namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Binds an enum to a selector's SelectedIndex when the items list the enum's members in
    /// Enum.GetValues order, as JobControl's period labels do. The binding engine does not convert
    /// between an enum and int on its own.
    /// </summary>
    public class EnumToIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !value.GetType().IsEnum)
            {
                return -1;
            }

            return Array.IndexOf(Enum.GetValues(value.GetType()), value);
        }

        /// <summary>
        /// No selection (-1) or an index past the last member leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var values = Enum.GetValues(targetType);
            if (value is int index && index >= 0 && index < values.Length)
            {
                return values.GetValue(index);
            }

            return Binding.DoNothing;
        }
    }
}
