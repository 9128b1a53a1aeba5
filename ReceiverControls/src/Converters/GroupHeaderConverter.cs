namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using C1.WPF.FlexGrid;

    /// <summary>
    /// Header of the top-level (satellite system) group rows of the satellite table:
    /// "GPS : (12)" in bold. The grid passes the GroupRow as the converter parameter.
    /// </summary>
    public class GroupHeaderConverter : IValueConverter
    {
        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="value">Header the grid would show.</param>
        /// <param name="targetType">Only string headers are replaced.</param>
        /// <param name="parameter">The GroupRow; without it there is no header.</param>
        /// <param name="culture">Culture of the item count.</param>
        /// <returns>Header text; other levels keep the incoming value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var row = parameter as GroupRow;
            if (row == null)
            {
                return null;
            }

            var group = row.Group;
            if (group == null || group.Name == null || targetType != typeof(string) || row.Level != 0)
            {
                return value;
            }

            row.FontWeight = FontWeights.Bold;
            return string.Format(culture, "{0} : ({1:n0})", group.Name, group.ItemCount);
        }

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
