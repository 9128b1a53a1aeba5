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
    public class WMatrixToColor : IMultiValueConverter
    {
        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="values">Input values - int ind id of sensor, int z value of sensor proj, float w value of sensor.</param>
        /// <param name="targetType">Target type of result value (color).</param>
        /// <param name="parameter">Optional parameter as object.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Brush to result color.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Id, z projection and w value must all be bound; otherwise the cell is collapsed.
            if (values == null || values.Length < 3)
            {
                return Visibility.Collapsed;
            }

            short edgeIdValue;
            int zProjValue;
            // The checks short-circuit in order, so the first null or unparsable id or projection
            // collapses the cell without reading later values.
            if (values[0] != null
                && short.TryParse(values[0].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out edgeIdValue)
                && values[1] != null
                && int.TryParse(values[1].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out zProjValue)
                && values[2] != null)
            {
                // Only a boxed float is accepted as w; other types collapse the cell.
                if (!(values[2] is float))
                {
                    return Visibility.Collapsed;
                }

                float wValue = (float)values[2];
                // A w magnitude below the smallest positive float is treated as empty and shown
                // gray, before MainAxes is consulted.
                if (Math.Abs(wValue) < float.Epsilon)
                {
                    return Brushes.Gray;
                }

                // The edge id is used directly as a key into MainAxes to find the projection that
                // counts as the main axis for this sensor.
                var mainId = CalibIndGyroDevice.MainAxes[edgeIdValue];
                // Off-main projections must stay within IndGyroWLimits of IndGyroWMin in
                // magnitude, e.g. WMin 0 and limits 0.1 give red for w = -0.15.
                if (zProjValue != mainId
                    && Math.Abs(Math.Abs(wValue) - CalibConfig.Instance.IndGyroWMin) > CalibConfig.Instance.IndGyroWLimits)
                {
                    return Brushes.Red;
                }

                // The main projection is measured against IndGyroWMax instead. A deviation exactly
                // equal to the limit is still green.
                if (zProjValue == mainId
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
