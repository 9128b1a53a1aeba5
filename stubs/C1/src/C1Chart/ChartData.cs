// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// The data series of a chart; in XAML the series are its content.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class ChartData : FrameworkElement
    {
        public ObservableCollection<DataSeries> Children { get; } = new ObservableCollection<DataSeries>();
    }
}
