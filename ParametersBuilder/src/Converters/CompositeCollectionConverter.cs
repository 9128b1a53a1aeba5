/*
 * Turns a sequence of IBoolHelperHolder objects into one CompositeCollection. Each holder's
 * BoolValues is wrapped in its own CollectionContainer, so a single items control lists every
 * holder's flags in holder order. Because containers follow their observable source collections,
 * later changes to a holder's BoolValues appear without reconverting.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
namespace ParametersBuilder.Converters
{
    public class CompositeCollectionConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            CultureInfo culture)
        {
            // Anything that is not a generic object sequence, including null, yields an empty
            // CompositeCollection rather than null.
            var booleanHoldersList = value as IEnumerable<object>;
            var collection = new CompositeCollection();
            if(booleanHoldersList != null)
            {                
                // Cast is lazy, so an element that is not an IBoolHelperHolder throws
                // InvalidCastException inside the foreach.
                var ls = booleanHoldersList.Cast<IBoolHelperHolder>();
                if (ls != null)
                {
                    foreach (var item in ls)
                    {
                        collection.Add(new CollectionContainer() {Collection = item.BoolValues});
                    }
                }
            }
            return collection;
        }

        public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture)
        {
            // Returns the value unchanged; no reverse mapping is performed.
            return value;
        }
    }
}
