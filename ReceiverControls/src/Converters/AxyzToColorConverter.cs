namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using ReceiverControls.Calibrate;
    using Config = ReceiverControls.Calibrate.CalibConfig;
    using System.Windows.Media;

    /// <summary>
    /// Converter of up-to-date min or max value of sensor to color for front-end input.
    /// </summary>
    public class AxyzToColorConverter : IValueConverter
    {
        /// <summary>
        /// Converter method.
        /// </summary>
        /// <param name="value">Current value as object for converting.</param>
        /// <param name="targetType">Target type of result value (brush).</param>
        /// <param name="parameter">Optional parameter as object.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Color string or brush.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value whose text parses as a float is checked; null or unparsable input falls
            // through to red.
            float axyz;
            if (value != null && float.TryParse(value.ToString(), out axyz))
            {
                // The main band is inclusive around IndGyroMainEdgeValue, e.g. value 100 and limit
                // 5 accept readings from 95 to 105.
                int minEdgeLimit = CalibConfig.Instance.IndGyroMainEdgeValue - CalibConfig.Instance.IndGyroMainEdgeLimit;
                int maxEdgeLimit = CalibConfig.Instance.IndGyroMainEdgeValue + CalibConfig.Instance.IndGyroMainEdgeLimit;
                if (axyz >= minEdgeLimit && axyz <= maxEdgeLimit)
                {
                    return "#FF2398FF";
                }

                // Readings within IndGyroEdgeLimit of zero, of either sign, are also accepted, so
                // both the main band and the near-zero band show blue.
                if (Math.Abs(axyz) >= -CalibConfig.Instance.IndGyroEdgeLimit
                    && Math.Abs(axyz) <= CalibConfig.Instance.IndGyroEdgeLimit)
                {
                    return "#FF2398FF";
                }
            }

            // Anything outside both bands, or not a number, is shown red.
            return Brushes.Red;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Not implemented.</param>
        /// <param name="targetType">Not implemented.</param>
        /// <param name="parameter">Not implemented.</param>
        /// <param name="culture">Not implemented.</param>
        /// <returns>Not implemented.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
