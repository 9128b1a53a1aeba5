/*
 * Picks an image file name for a bound PlaceItem: values get one icon, parameters another, and
 * anything else gets the path icon. Null input, empty text and any thrown error give null, and the
 * error is logged. Conversion runs one way only.
 */
using System;
using System.Windows.Data;

namespace ReceiverControls.ManualConsole
{
    public class ItemToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                    return null;

                PlaceItem item = value as PlaceItem;
                // IsValue is checked before IsParameter, so an item with both flags gets the value
                // icon.
                if (item.IsValue)
                {
                    return "ico_value.png";
                }
                else if (item.IsParameter)
                {
                    return "ico_property.png";
                }
                return "ico_path.png";
            }
            catch (Exception ex)
            {
                Utilities.Logger.TraceError(ex);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
