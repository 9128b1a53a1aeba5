// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The column header part of a grid: one header row whose cells hold their own values (when
    /// empty the column's Header is shown). Its HorizontalAlignment places the header texts.
    /// </summary>
    public class GridPanel : FrameworkElement
    {
        private readonly C1FlexGrid _grid;
        private readonly Dictionary<(int Row, int Column), object> _values = new Dictionary<(int Row, int Column), object>();

        internal GridPanel(C1FlexGrid grid)
        {
            _grid = grid;
        }

        public ColumnCollection Columns
        {
            get { return _grid.Columns; }
        }

        public object this[int row, int column]
        {
            get
            {
                object value;
                return _values.TryGetValue((row, column), out value) ? value : null;
            }
            set
            {
                _values[(row, column)] = value;
                _grid.InvalidateCells();
            }
        }

        internal void Clear()
        {
            _values.Clear();
        }
    }
}
