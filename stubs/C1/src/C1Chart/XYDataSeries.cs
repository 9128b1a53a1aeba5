// Stand-in for ComponentOne C1.WPF (C1.WPF.C1Chart), written from the project's calls.
using System.Collections;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// A data series with its own X values, taken from XValues, XValuesSource or the items through
    /// XValueBinding/XValuesBinding.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        public Binding XValueBinding { get; set; }

        public Binding XValuesBinding { get; set; }

        public IEnumerable XValuesSource { get; set; }

        public DoubleCollection XValues { get; set; }
    }
}
