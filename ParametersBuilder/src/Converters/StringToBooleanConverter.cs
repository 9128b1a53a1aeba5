/*
 * Maps "y" or "yes" text to true, and writes booleans back as "y" or "n".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Comparison is exact and case-sensitive, so "Y", "Yes" and null all give false.
            return value == null ? false : value.ToString() == "y" || value.ToString() == "yes";
        }

        public object ConvertBack(object value, Type targetType,object parameter, CultureInfo culture)
        {
            // A null value writes "n" instead of throwing on the bool cast.
            return value == null ? "n" : (bool)value ? "y" : "n";
        }
    }
}
