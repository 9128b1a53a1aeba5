using System;
using System.Globalization;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    /// <summary>
    /// True when the two bound texts are equal (a control's Value and its ConditionValue); the
    /// help styles show their text by it.
    /// </summary>
    public class ValueEqualsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return false;
            return string.Equals(values[0] as string, values[1] as string, StringComparison.Ordinal);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
