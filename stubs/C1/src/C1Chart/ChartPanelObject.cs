// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Content placed on a ChartPanel at DataPoint, in the units of the axes named by AxisX and
    /// AxisY. A NaN coordinate leaves that direction free.
    /// </summary>
    public class ChartPanelObject : ContentControl
    {
        public static readonly DependencyProperty DataPointProperty =
            DependencyProperty.Register(nameof(DataPoint), typeof(Point), typeof(ChartPanelObject));

        public Point DataPoint
        {
            get { return (Point)GetValue(DataPointProperty); }
            set { SetValue(DataPointProperty, value); }
        }

        public string AxisX { get; set; }

        public string AxisY { get; set; }

        public ChartPanelAction Action { get; set; }
    }
}
