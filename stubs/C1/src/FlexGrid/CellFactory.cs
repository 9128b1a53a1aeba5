// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Makes the content of each grid cell. The grid gives every cell a Border, calls the
    /// Create...Content method for the cell's part, then ApplyCellStyles; subclasses change
    /// either step.
    /// </summary>
    public class CellFactory
    {
        private static readonly Brush GridLineBrush = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));

        /// <summary>
        /// Puts a TextBlock in the cell: the item's value through the column's converter and
        /// format, or on a group row the group header (in the cell holding the first visible
        /// column) or the row's own value.
        /// </summary>
        public virtual void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
            Row row = grid.Rows[range.Row];
            var text = new TextBlock { Margin = new Thickness(3, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center };
            if (row is GroupRow group)
            {
                int first = grid.FirstVisibleColumn;
                text.Text = range.Column <= first && first <= range.Column2
                    ? grid.GetGroupHeaderText(group)
                    : Convert.ToString(group[range.Column], CultureInfo.CurrentCulture);
            }
            else
            {
                Column column = grid.Columns[range.Column];
                if (column.Property != null && row.DataItem != null)
                {
                    var binding = new Binding
                    {
                        Source = row.DataItem,
                        Path = new PropertyPath("(0)", column.Property),
                        Mode = BindingMode.OneWay,
                        Converter = column.ValueConverter
                    };
                    if (!string.IsNullOrEmpty(column.Format))
                        binding.StringFormat = "{0:" + column.Format + "}";
                    text.SetBinding(TextBlock.TextProperty, binding);
                }
            }
            bdr.Child = text;
        }

        /// <summary>
        /// Puts the header cell's value, or the column's Header, in the cell, aligned as the
        /// grid's ColumnHeaders panel says.
        /// </summary>
        public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
            Column column = grid.Columns[range.Column];
            var text = new TextBlock
            {
                Margin = new Thickness(3, 1, 3, 1),
                VerticalAlignment = VerticalAlignment.Center,
                Text = Convert.ToString(grid.ColumnHeaders[range.Row, range.Column] ?? column.Header, CultureInfo.CurrentCulture)
            };
            text.SetBinding(FrameworkElement.HorizontalAlignmentProperty,
                new Binding(nameof(FrameworkElement.HorizontalAlignment)) { Source = grid.ColumnHeaders });
            bdr.Child = text;
        }

        /// <summary>
        /// Row headers are empty unless a subclass fills them.
        /// </summary>
        public virtual void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
        }

        /// <summary>
        /// The corner above the row headers is empty unless a subclass fills it.
        /// </summary>
        public virtual void CreateTopLeftContent(C1FlexGrid grid, Border bdr, CellRange range)
        {
        }

        /// <summary>
        /// Called after the content is made, to restyle it; the base leaves it as it is.
        /// </summary>
        public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
        }

        /// <summary>
        /// Makes one cell of the given part.
        /// </summary>
        internal Border CreateCell(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            var bdr = new Border
            {
                BorderBrush = GridLineBrush,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Background = cellType == CellType.Cell ? Brushes.Transparent : SystemColors.ControlBrush
            };
            switch (cellType)
            {
                case CellType.ColumnHeader:
                    CreateColumnHeaderContent(grid, bdr, range);
                    break;
                case CellType.RowHeader:
                    CreateRowHeaderContent(grid, bdr, range);
                    break;
                case CellType.TopLeft:
                    CreateTopLeftContent(grid, bdr, range);
                    break;
                default:
                    CreateCellContent(grid, bdr, range);
                    break;
            }
            ApplyCellStyles(grid, cellType, range, bdr);
            return bdr;
        }
    }
}
