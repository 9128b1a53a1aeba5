// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// One grid row, standing for one item of the grid's collection view. Changing how it looks
    /// redraws the grid.
    /// </summary>
    public class Row
    {
        private Brush _foreground;
        private FontWeight _fontWeight = FontWeights.Normal;
        private double _height = double.NaN;

        internal Row(object dataItem)
        {
            DataItem = dataItem;
        }

        public C1FlexGrid Grid { get; internal set; }

        public object DataItem { get; }

        public bool Selected { get; internal set; }

        /// <summary>
        /// Text colour of the row's cells; null leaves the grid's.
        /// </summary>
        public Brush Foreground
        {
            get { return _foreground; }
            set { _foreground = value; Grid?.InvalidateCells(); }
        }

        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set { _fontWeight = value; Grid?.InvalidateCells(); }
        }

        /// <summary>
        /// Row height in pixels; NaN sizes the row to its cells.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; Grid?.InvalidateCells(); }
        }

        /// <summary>
        /// The raw value of the given column for this row's item.
        /// </summary>
        public virtual object this[int column]
        {
            get { return Grid?.Columns[column].GetValue(DataItem); }
        }

        /// <summary>
        /// The group row this row is listed under, if the view is grouped.
        /// </summary>
        internal GroupRow ParentGroup { get; set; }

        /// <summary>
        /// Space AutoSizeRows added above and below the cells' content; NaN when not auto-sized.
        /// </summary>
        internal double AutoSizeExtra { get; set; } = double.NaN;

        /// <summary>
        /// Smallest height AutoSizeRows left the row.
        /// </summary>
        internal double MinHeight { get; set; }

        /// <summary>
        /// False while a group above the row is collapsed.
        /// </summary>
        internal bool IsShown
        {
            get
            {
                for (GroupRow group = ParentGroup; group != null; group = group.ParentGroup)
                {
                    if (group.IsCollapsed)
                        return false;
                }
                return true;
            }
        }
    }
}
