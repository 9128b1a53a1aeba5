namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Gnss.Calib;
    using ReceiverControls.Calibrate;
    using Config = ReceiverControls.Calibrate.CalibConfig;

    /// <summary>
    /// Converter of up-to-date w value of sensor to color for matrix front-end representation.
    /// </summary>
    public class WAllMatrixToColor : IMultiValueConverter
    {
        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="values">Input values - int ind id of sensor, float w value of w axes.</param>
        /// <param name="targetType">Target type of result value (color).</param>
        /// <param name="parameter">Optional parameter as object.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Brush to result color.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least the id and the w value must be bound; otherwise the cell is collapsed
            // instead of coloured.
            if (values == null || values.Length < 2)
            {
                return Visibility.Collapsed;
            }

            short edgeIdValue;
            // Id text is parsed with the invariant culture, so the result does not depend on the
            // UI culture.
            if (values[0] != null
                && short.TryParse(values[0].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out edgeIdValue)
                && values[1] != null)
            {
                // Only a boxed float is accepted; a double or a string collapses the cell even
                // when it holds a number.
                if (!(values[1] is float))
                {
                    return Visibility.Collapsed;
                }

                float wValue = (float)values[1];
                // A w value whose magnitude is below the smallest positive float is treated as
                // empty and shown gray before any limit check.
                if (Math.Abs(wValue) < float.Epsilon)
                {
                    return Brushes.Gray;
                }

                // && binds tighter than ||, so ids found among the MainAxes values are compared
                // with IndGyroWMax and all others with IndGyroWMin. The sign of w is ignored.
                // Example: WMax 1 and limits 0.1 give red for |w| = 0.85 and green for 0.95. A
                // deviation exactly equal to the limit stays green.
                if (!CalibIndGyroDevice.MainAxes.Values.Contains(edgeIdValue)
                    && Math.Abs(Math.Abs(wValue) - CalibConfig.Instance.IndGyroWMin) > CalibConfig.Instance.IndGyroWLimits
                    || CalibIndGyroDevice.MainAxes.Values.Contains(edgeIdValue)
                    && Math.Abs(Math.Abs(wValue) - CalibConfig.Instance.IndGyroWMax) > CalibConfig.Instance.IndGyroWLimits)
                {
                    return Brushes.Red;
                }

                return Brushes.Green;
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Not implemented.</param>
        /// <param name="targetTypes">Not implemented.</param>
        /// <param name="parameter">Not implemented.</param>
        /// <param name="culture">Not implemented.</param>
        /// <returns>Not implemented.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
