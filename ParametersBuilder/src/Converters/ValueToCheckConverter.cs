/*
 * Two converters for device reply text. One maps a "y" flag to a checkbox state and back. The
 * other parses a multi-line reply into a WiFi client list.
 */
using System.Globalization;
using System.Windows.Data;
using NetInterfaces;
namespace ParametersBuilder.Converters
{
    public class ValueToCheckConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            CultureInfo culture)
        {
           var str = (string)value;

           // Only the exact string "y" checks the box; "yes", "Y", "n" and null all give false.
           return str == "y" ? true : false;
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            // Writes "y" or "n", so "yes" from the source becomes "y" after a round trip.
            return (bool)value ? "y" : "n";
        }
    }
    public class ValueToWifiCilentListConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            CultureInfo culture)
        {
            var str = (string)value;

            // Null or empty text gives null. Otherwise the text is split on CRLF with empty lines
            // dropped, so "a\r\n\r\nb" passes ["a", "b"] to WifiClient.ParseReplyToWiFiClientList.
            return !string.IsNullOrEmpty(str) ? WifiClient.ParseReplyToWiFiClientList(str.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries)) : null;
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            // The list is display-only; editing it cannot be written back as text.
            throw new System.NotSupportedException();
        }
    }
}
