// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls. A chart is
// a renderer: this stand-in keeps its data series and axes and draws nothing.
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Holds the series (Data) and the axes and layers (View) of a chart.
    /// </summary>
    public class C1Chart : Control
    {
        /// <summary>
        /// Depth of nested BeginUpdate calls; a renderer would redraw when it drops to 0.
        /// </summary>
        private int _updateLevel;

        public ChartType ChartType { get; set; }

        public ChartData Data { get; set; } = new ChartData();

        public ChartView View { get; set; } = new ChartView();

        public void BeginUpdate()
        {
            _updateLevel++;
        }

        public void EndUpdate()
        {
            if (_updateLevel > 0)
            {
                _updateLevel--;
            }
        }
    }
}
