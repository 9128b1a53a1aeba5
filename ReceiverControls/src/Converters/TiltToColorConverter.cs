namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Colour of a tilt value from TiltGradient: one colour per Step, as in the legend of
    /// TiltDistPlotControl (colour i is labelled i * 5). Larger values keep the last colour.
    /// </summary>
    public class TiltToColorConverter : IValueConverter
    {
        /// <summary>
        /// Width of the tilt range of one colour.
        /// </summary>
        private const double Step = 5;

        /// <summary>
        /// Colours from small to large tilt; set by TiltDistPlotControl.Init.
        /// </summary>
        public static Color[] TiltGradient { get; set; }

        /// <summary>
        /// Converting method.
        /// </summary>
        /// <param name="value">Tilt as a number or its text (invariant culture).</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Brush of the value; transparent without a gradient or a number.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var gradient = TiltGradient;
            double tilt;
            if (gradient == null || gradient.Length == 0 || value == null
                || !double.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out tilt)
                || double.IsNaN(tilt))
            {
                return Brushes.Transparent;
            }

            var index = Math.Abs(tilt) / Step;
            var brush = new SolidColorBrush(gradient[index >= gradient.Length - 1 ? gradient.Length - 1 : (int)index]);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
