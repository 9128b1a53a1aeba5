/*
 * Binding converter that shows a BooleanHelper collection as one checkbox that is checked only
 * when every item is true, and turns a checkbox state back into "y" or "n".
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class BoolToAllConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not such a collection, including null, shows as unchecked; an empty
            // collection shows as checked.
            if (value != null && value is ObservableCollection<BooleanHelper>)
            {
                var obs = value as ObservableCollection<BooleanHelper>;
                return obs.All(v => v.Value);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and false both give "n".
            return value != null && (bool) value ? "y" : "n";
        }
    }
}
