/*
 * Binding converter that presents any sequence of reference-type objects as ControlBase items and
 * returns an empty array for anything else.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class ControlBaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumerable = value as IEnumerable<object>;
            if (enumerable != null)
            {
                // The cast is deferred, so an element that is not a ControlBase fails only when
                // the view enumerates it.
                return enumerable.Cast<ControlBase>();
            }

            return new ControlBase[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
