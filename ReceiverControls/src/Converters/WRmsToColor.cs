namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Gnss.Calib;
    using ReceiverControls.Calibrate;
    using Config = ReceiverControls.Calibrate.CalibConfig;

    /// <summary>
    /// Converter of up-to-date w value of sensor to color for matrix front-end representation.
    /// </summary>
    public class WRmsToColor : IMultiValueConverter
    {
        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="values">Input values - int ind id of sensor, int z value of sensor proj, float w rms value of sensor.</param>
        /// <param name="targetType">Target type of result value (color).</param>
        /// <param name="parameter">Optional parameter as object.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Brush to result color.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Id, z projection and rms value must all be bound; otherwise the cell is collapsed.
            if (values == null || values.Length < 3)
            {
                return Visibility.Collapsed;
            }

            short edgeIdValue;
            int zProjValue;
            // The checks short-circuit in order; the first null or unparsable id or projection
            // collapses the cell.
            if (values[0] != null
                && short.TryParse(values[0].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out edgeIdValue)
                && values[1] != null
                && int.TryParse(values[1].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out zProjValue)
                && values[2] != null)
            {
                // Only a boxed float is accepted as rms; other types collapse the cell.
                if (!(values[2] is float))
                {
                    return Visibility.Collapsed;
                }

                float rmsValue = (float)values[2];
                // No absolute value is taken, so zero and negative rms values are shown gray.
                if (rmsValue < float.Epsilon)
                {
                    return Brushes.Gray;
                }

                // The edge id is used directly as a key into MainAxes to find the projection
                // treated as the main axis.
                var mainId = CalibIndGyroDevice.MainAxes[edgeIdValue];
                // Off-main projections turn red only above IndGyroRmsMin, e.g. RmsMin 0.05 gives
                // red for 0.06 and green for 0.05.
                if (zProjValue != mainId && rmsValue > CalibConfig.Instance.IndGyroRmsMin)
                {
                    return Brushes.Red;
                }

                // The main projection uses the separate IndGyroRmsMax threshold with the same
                // strict comparison.
                if (zProjValue == mainId && rmsValue > CalibConfig.Instance.IndGyroRmsMax)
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
