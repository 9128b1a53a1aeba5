// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A block of cells from (Row, Column) to (Row2, Column2), ends included; a single cell when
    /// made with the two-argument constructor. A negative Row means no cell.
    /// </summary>
    public struct CellRange
    {
        public CellRange(int row, int column)
        {
            Row = row;
            Column = column;
            Row2 = row;
            Column2 = column;
        }

        public int Row { get; set; }

        public int Column { get; set; }

        public int Row2 { get; set; }

        public int Column2 { get; set; }

        internal bool ContainsRow(int row)
        {
            return Math.Min(Row, Row2) >= 0 && row >= Math.Min(Row, Row2) && row <= Math.Max(Row, Row2);
        }
    }
}
