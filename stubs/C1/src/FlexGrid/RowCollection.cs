// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The rows of a grid, group rows included, in display order.
    /// </summary>
    public class RowCollection : Collection<Row>
    {
        private readonly C1FlexGrid _grid;

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The selected rows, as they are now.
        /// </summary>
        public IList<Row> Selected
        {
            get { return this.Where(r => r.Selected).ToList().AsReadOnly(); }
        }

        protected override void InsertItem(int index, Row item)
        {
            item.Grid = _grid;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Row item)
        {
            this[index].Grid = null;
            item.Grid = _grid;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Grid = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Row row in this)
                row.Grid = null;
            base.ClearItems();
        }
    }
}
