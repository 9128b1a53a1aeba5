namespace ReceiverControls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Colour of a system of the spoofing table, given by its SatSystemSpoofEnum name. The systems
    /// it shares with SatSystem get the same colours as in the satellite table; OMNI has its own.
    /// </summary>
    public class SpoofSatSysColorConverter : IValueConverter
    {
        private static readonly Brush OmniBrush = Frozen(Color.FromRgb(0x37, 0x47, 0x4F));

        /// <summary>
        /// Brush of the spoofing system named sys; None and unknown names give the grey brush.
        /// </summary>
        /// <param name="sys">System name, e.g. "GPS", "WAAS" or "OMNI".</param>
        /// <returns>Frozen brush.</returns>
        public static Brush SysToColor(string sys)
        {
            if (string.Equals(sys?.Trim(), "OMNI", StringComparison.OrdinalIgnoreCase))
            {
                return OmniBrush;
            }

            return SatSysColorConverter.SysToColor(sys);
        }

        /// <summary>
        /// Converts the value's text with SysToColor.
        /// </summary>
        /// <param name="value">System (enum value or name).</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Brush of the system.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SysToColor(value?.ToString());
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static Brush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
