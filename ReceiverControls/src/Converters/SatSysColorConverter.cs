namespace ReceiverControls.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Colour of a satellite system, given by its name (a SatSystem or SatSystemSpoofEnum member
    /// name, any case, aliases included). Unknown names get the grey of the satellite table.
    /// </summary>
    public class SatSysColorConverter : IValueConverter
    {
        private static readonly Dictionary<string, Brush> SysBrushes =
            new Dictionary<string, Brush>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Grey used for systems without a colour of their own.
        /// </summary>
        private static readonly Brush OtherBrush = Frozen("#BB000000");

        static SatSysColorConverter()
        {
            Add("#FF1E90FF", "GPS", "NAVSTAR");
            Add("#FFD32F2F", "GLO", "GLONASS");
            Add("#FF8E24AA", "SBAS", "WAAS");
            Add("#FF2E7D32", "GAL", "GALILEO");
            Add("#FFEF6C00", "QZSS");
            Add("#FFB8860B", "BDS", "BEIDOU", "COMPASS");
            Add("#FF00897B", "NavIC", "IRNSS");
            Add("#FF607D8B", "LBAND", "L_BAND");
            Add("#FF8B0000", "GLCDMA");
        }

        /// <summary>
        /// Brush of the system named sys; null, empty or unknown names give the grey brush.
        /// </summary>
        /// <param name="sys">System name, e.g. "GPS" or "GLO".</param>
        /// <returns>Frozen brush.</returns>
        public static Brush SysToColor(string sys)
        {
            Brush brush;
            if (!string.IsNullOrWhiteSpace(sys) && SysBrushes.TryGetValue(sys.Trim(), out brush))
            {
                return brush;
            }

            return OtherBrush;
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

        private static void Add(string color, params string[] names)
        {
            var brush = Frozen(color);
            foreach (var name in names)
            {
                SysBrushes[name] = brush;
            }
        }

        private static Brush Frozen(string color)
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            brush.Freeze();
            return brush;
        }
    }
}
