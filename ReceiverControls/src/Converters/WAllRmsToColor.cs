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
    /// Converter of up-to-date w value of sensor to color for rms matrix front-end representation.
    /// </summary>
    public class WAllRmsToColor : IMultiValueConverter
    {
        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="values">Input values - int ind id of sensor, float w rms value of w axes.</param>
        /// <param name="targetType">Target type of result value (color).</param>
        /// <param name="parameter">Optional parameter as object.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Brush to result color.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least the id and the rms value must be bound; otherwise the cell is collapsed.
            if (values == null || values.Length < 2)
            {
                return Visibility.Collapsed;
            }

            short edgeIdValue;
            if (values[0] != null
                && short.TryParse(values[0].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out edgeIdValue)
                && values[1] != null)
            {
                // Only a boxed float is accepted; other numeric types collapse the cell.
                if (!(values[1] is float))
                {
                    return Visibility.Collapsed;
                }

                float rmsValue = (float)values[1];
                // No absolute value is taken here, so zero and any negative rms are shown gray.
                if (rmsValue < float.Epsilon)
                {
                    return Brushes.Gray;
                }

                // && binds tighter than ||. Ids among the MainAxes values use IndGyroRmsMax and
                // the rest use IndGyroRmsMin. Only values above the threshold are red, e.g. RmsMax
                // 0.2 gives green for 0.2 and red for 0.21.
                if (!CalibIndGyroDevice.MainAxes.Values.Contains(edgeIdValue) && rmsValue > CalibConfig.Instance.IndGyroRmsMin
                    || CalibIndGyroDevice.MainAxes.Values.Contains(edgeIdValue) && rmsValue > CalibConfig.Instance.IndGyroRmsMax)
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
