// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System.Collections.ObjectModel;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The columns of a grid, keeping each column's Index equal to its position.
    /// </summary>
    public class ColumnCollection : Collection<Column>
    {
        private readonly C1FlexGrid _grid;

        internal ColumnCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        protected override void InsertItem(int index, Column item)
        {
            base.InsertItem(index, item);
            Changed();
        }

        protected override void SetItem(int index, Column item)
        {
            base.SetItem(index, item);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Grid = null;
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (Column column in this)
                column.Grid = null;
            base.ClearItems();
            Changed();
        }

        private void Changed()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Index = i;
                this[i].Grid = _grid;
            }
            _grid.InvalidateCells();
        }
    }
}
