using System;
using System.Globalization;
using System.Windows.Media;
using GnssSpectraData;

namespace GnssSpectraControls.Converters
{
    /// <summary>
    /// Gives each satellite system its own colour, so bands drawn over another band can be told
    /// apart. Bands are named by their Bands member (any case) or by its number.
    /// </summary>
    public static class BandToColorConverter
    {
        public static Brush BandToColor(string band)
        {
            string name = band ?? string.Empty;
            Bands value;
            if (Enum.TryParse(name.Trim(), true, out value) && Enum.IsDefined(typeof(Bands), value))
            {
                name = value.ToString();
            }

            name = name.ToLower(CultureInfo.InvariantCulture);
            if (name.StartsWith("gps", StringComparison.Ordinal))
                return Brushes.Green;
            if (name.StartsWith("gl", StringComparison.Ordinal))
                return Brushes.Magenta;
            if (name.StartsWith("gal", StringComparison.Ordinal))
                return Brushes.DarkCyan;
            if (name.StartsWith("bei", StringComparison.Ordinal))
                return Brushes.Goldenrod;
            return Brushes.Black;
        }
    }
}
