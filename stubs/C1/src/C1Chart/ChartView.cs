// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Collections.ObjectModel;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// The axes and overlay layers of a chart. AxisX and AxisY are the main axes and exist from
    /// the start; Axes holds the further ones.
    /// </summary>
    public class ChartView : FrameworkElement
    {
        public Axis AxisX { get; set; } = new Axis { AxisType = AxisType.X, Position = AxisPosition.Bottom };

        public Axis AxisY { get; set; } = new Axis { AxisType = AxisType.Y, Position = AxisPosition.Left };

        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();

        public ObservableCollection<ChartPanel> Layers { get; } = new ObservableCollection<ChartPanel>();

        /// <summary>
        /// The plot area in the chart's coordinates; empty, since the stand-in lays out nothing.
        /// </summary>
        public Rect PlotRect { get; set; } = Rect.Empty;
    }
}
