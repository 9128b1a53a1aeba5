/*
 * Maps a set of YNSatArrayControl items to one boolean per item, true when that item's Label is
 * non-empty. Input may be a WPF ItemCollection or any generic object sequence. The result is a
 * lazy LINQ query evaluated when the binding target enumerates it, and unrecognised input yields
 * an empty array.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class LabelsArrayConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            CultureInfo culture)
        {
            IEnumerable<YNSatArrayControl> YnSatArray = null;
            var mcollection = value as ItemCollection;
            // ItemCollection is checked first because it only implements the non-generic
            // IEnumerable, so the IEnumerable<object> cast below would miss it.
            if (mcollection == null)
            {
                var sets = value as IEnumerable<object>;
                if (sets != null) YnSatArray = sets.Cast<YNSatArrayControl>();
            }
            else
            {
                YnSatArray = mcollection.Cast<YNSatArrayControl>();
            }
            if (YnSatArray != null)
                return YnSatArray.Select(b => !string.IsNullOrEmpty(b.Label));

            return new object[] { };
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
