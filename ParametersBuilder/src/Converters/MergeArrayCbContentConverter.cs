/*
 * Supplies the header content for a ContentPresenter only when it sits at the start of a column
 * group in a Grid. It expects three values: the presenter, a group size whose text parses as an
 * int, and the content to show. Presenters at other columns, and any missing, unset or unparsable
 * input, get an empty string. The converter also sets the presenter's Margin as a side effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ParametersBuilder.Converters
{
    public class MergeArrayCbContentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Fewer than three bound values means the binding is incomplete, so nothing is shown.
            if (values == null || values.Length < 3) return string.Empty;
            if (values[0] != null &&
                values[0] != DependencyProperty.UnsetValue && values[0] is UIElement)
            {
                var cp = (ContentPresenter)values[0];
                if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    int cnt;
                    if (int.TryParse(values[1].ToString(), out cnt))
                    {
                        // Example with group size 3: columns 0, 3 and 6 give remainder 0 and
                        // receive values[2], while columns 1, 2, 4 and 5 get an empty string.
                        var mod = Grid.GetColumn(cp) % cnt;
                        if (mod == 0)
                        {
                            // Only group starts after the first get the wider left margin, which
                            // separates them from the previous group; column 0 keeps its margin.
                            if (Grid.GetColumn(cp) > 0)
                                cp.Margin = new Thickness(5, 2, 2, 2);

                            return values[2];
                        }
                    }
                }
                    
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The content is display-only, so conversion back is rejected.
            throw new NotSupportedException();
        }

    }
}
