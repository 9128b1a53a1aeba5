// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The cell an event of C1FlexGrid is about: the new selection, the group row whose collapsed
    /// state changed, or (Row -1) the column about to be sorted.
    /// </summary>
    public class CellRangeEventArgs : EventArgs
    {
        internal CellRangeEventArgs(CellRange range)
        {
            Row = range.Row;
            Column = range.Column;
        }

        public int Row { get; }

        public int Column { get; }
    }
}
