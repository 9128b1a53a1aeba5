// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Collections;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// One data series: the values come from Values, from ValuesSource, or from the items of
    /// ItemsSource through ValueBinding/ValuesBinding.
    /// </summary>
    public class DataSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(DataSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Binding ValueBinding { get; set; }

        public Binding ValuesBinding { get; set; }

        public IEnumerable ValuesSource { get; set; }

        public DoubleCollection Values { get; set; }

        public ChartType ChartType { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Name of the Y axis the series is drawn against; null for the main axis.
        /// </summary>
        public string AxisY { get; set; }

        public Brush ConnectionStroke { get; set; }

        public double ConnectionStrokeThickness { get; set; } = 1;

        public Brush ConnectionFill { get; set; }

        public Size SymbolSize { get; set; }

        public DataTemplate PointLabelTemplate { get; set; }

        public SeriesDisplay Display { get; set; }
    }
}
