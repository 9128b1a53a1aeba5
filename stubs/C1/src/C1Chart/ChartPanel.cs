// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Collections.ObjectModel;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// An overlay layer of a chart holding elements placed at data coordinates.
    /// </summary>
    public class ChartPanel : FrameworkElement
    {
        public ObservableCollection<ChartPanelObject> Children { get; } = new ObservableCollection<ChartPanelObject>();
    }
}
