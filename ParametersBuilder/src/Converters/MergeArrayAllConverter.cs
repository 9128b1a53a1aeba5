/*
 * Projects each YNSatArrayControl in a bound collection onto its AggregateValue, giving one
 * AllBoolValues per array control. Input may be an ItemCollection, handled separately because it
 * is not a generic sequence, or any IEnumerable<object>. Null or other values produce an empty
 * array. The Select is deferred, so casting and reading happen when the target enumerates the
 * result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class MergeArrayAllConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            CultureInfo culture)
        {
            IEnumerable<YNSatArrayControl> YnSatArray = null;
            var mcollection = value as ItemCollection;
            if (mcollection == null)
            {
                var sets = value as IEnumerable<object>;
                if (sets != null)
                {
                    YnSatArray = sets.Cast<YNSatArrayControl>();

                }
                    
            }
            else
            {
                YnSatArray = mcollection.Cast<YNSatArrayControl>();
            }
            if (YnSatArray != null)                
                return YnSatArray.Select(b=>b.AggregateValue );
            
            return new object[] {};
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            // Returns the bound value unchanged.
            return value;
        }
    }
}
