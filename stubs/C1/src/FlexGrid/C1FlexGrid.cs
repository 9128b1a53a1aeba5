// Stand-in for ComponentOne C1.WPF (C1.WPF.FlexGrid), written from the project's calls: keeps
// rows, columns and cells for the items of ItemsSource and lays the cells out in a plain WPF Grid
// (no virtualization), made by the CellFactory and merged by the MergeManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A grid showing the items of ItemsSource through a collection view: one column per item
    /// property, one row per item, and a group row above each group when the view is grouped.
    /// Clicking a cell selects its row, clicking a group row collapses or expands it, clicking a
    /// column header sorts by that column.
    /// </summary>
    public class C1FlexGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(C1FlexGrid),
                new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        private readonly ScrollViewer _scroll;
        private readonly Grid _cells;
        private readonly CellFactory _defaultFactory = new CellFactory();

        private CellFactory _cellFactory;
        private IMergeManager _mergeManager;
        private IValueConverter _groupHeaderConverter;
        private CellRange _selection = new CellRange(-1, -1);
        private bool _refreshQueued;
        private bool _rendering;

        public C1FlexGrid()
        {
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            ColumnHeaders = new GridPanel(this);
            _cells = new Grid();
            _scroll = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = _cells
            };
            AddVisualChild(_scroll);
        }

        /// <summary>
        /// The new selection.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SelectionChanged;

        /// <summary>
        /// Raised each time the rows have been made again from the collection view.
        /// </summary>
        public event EventHandler LoadedRows;

        /// <summary>
        /// Row is the index of the group row that was collapsed or expanded.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> GroupCollapsedChanged;

        /// <summary>
        /// Raised before the view is sorted by the clicked column (Column).
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SortingColumn;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The view the rows come from: ItemsSource itself when it is a view, else its default
        /// view.
        /// </summary>
        public ICollectionView CollectionView { get; private set; }

        /// <summary>
        /// False keeps the columns given (each showing its Binding's property).
        /// </summary>
        public bool AutoGenerateColumns { get; set; } = true;

        public RowCollection Rows { get; }

        public ColumnCollection Columns { get; }

        public GridPanel ColumnHeaders { get; }

        public CellFactory CellFactory
        {
            get { return _cellFactory; }
            set { _cellFactory = value; InvalidateCells(); }
        }

        public IMergeManager MergeManager
        {
            get { return _mergeManager; }
            set { _mergeManager = value; InvalidateCells(); }
        }

        /// <summary>
        /// Makes the text of a group header: called with the default text, target type string and
        /// the GroupRow as parameter.
        /// </summary>
        public IValueConverter GroupHeaderConverter
        {
            get { return _groupHeaderConverter; }
            set { _groupHeaderConverter = value; InvalidateCells(); }
        }

        /// <summary>
        /// Setting it selects the rows from Row to Row2; a negative Row selects none.
        /// </summary>
        public CellRange Selection
        {
            get { return _selection; }
            set
            {
                _selection = value;
                for (int i = 0; i < Rows.Count; i++)
                    Rows[i].Selected = value.ContainsRow(i);
                SelectionChanged?.Invoke(this, new CellRangeEventArgs(value));
            }
        }

        /// <summary>
        /// The raw value of a cell.
        /// </summary>
        public object this[int row, int column]
        {
            get { return Rows[row][column]; }
        }

        /// <summary>
        /// Index of the first visible column, or -1.
        /// </summary>
        internal int FirstVisibleColumn
        {
            get
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    if (Columns[i].Visible)
                        return i;
                }
                return -1;
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public void SelectAll()
        {
            Selection = new CellRange(0, 0) { Row2 = Rows.Count - 1, Column2 = Columns.Count - 1 };
        }

        /// <summary>
        /// Sizes the rows from row1 to row2 to their content plus extraSpace; unless canShrink,
        /// a row keeps at least the height it had.
        /// </summary>
        public void AutoSizeRows(int row1, int row2, double extraSpace, bool canShrink)
        {
            for (int i = Math.Max(row1, 0); i <= row2 && i < Rows.Count; i++)
            {
                Row row = Rows[i];
                row.MinHeight = !canShrink && !double.IsNaN(row.Height) ? row.Height : 0;
                row.AutoSizeExtra = extraSpace;
                row.Height = double.NaN;
            }
            InvalidateCells();
        }

        /// <summary>
        /// Asks for the cells to be made again once the dispatcher is free; several requests
        /// make one redraw, and requests made while drawing are ignored.
        /// </summary>
        internal void InvalidateCells()
        {
            if (_refreshQueued || _rendering)
                return;
            _refreshQueued = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RefreshCells));
        }

        internal string GetGroupHeaderText(GroupRow row)
        {
            object text = string.Format(CultureInfo.CurrentCulture, "{0} ({1} items)", row.Group.Name, row.Group.ItemCount);
            if (GroupHeaderConverter != null)
                text = GroupHeaderConverter.Convert(text, typeof(string), row, CultureInfo.CurrentCulture);
            return Convert.ToString(text, CultureInfo.CurrentCulture);
        }

        internal void OnGroupCollapsedChanged(GroupRow row)
        {
            InvalidateCells();
            GroupCollapsedChanged?.Invoke(this, new CellRangeEventArgs(new CellRange(Rows.IndexOf(row), -1)));
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _scroll;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _scroll.Measure(constraint);
            return _scroll.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _scroll.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1FlexGrid)d).Bind((IEnumerable)e.NewValue);
        }

        private void Bind(IEnumerable source)
        {
            if (CollectionView != null)
                CollectionView.CollectionChanged -= View_CollectionChanged;
            CollectionView = source == null ? null : source as ICollectionView ?? CollectionViewSource.GetDefaultView(source);
            if (CollectionView != null)
                CollectionView.CollectionChanged += View_CollectionChanged;
            GenerateColumns();
            LoadRows();
        }

        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LoadRows();
        }

        /// <summary>
        /// Makes one column per item property; the columns (and their settings) stay while the
        /// properties are the same.
        /// </summary>
        private void GenerateColumns()
        {
            if (!AutoGenerateColumns)
                return;
            List<PropertyDescriptor> properties = GetItemProperties();
            if (properties == null)
                return;
            if (Columns.Count == properties.Count && Columns.Select(c => c.Property?.Name).SequenceEqual(properties.Select(p => p.Name)))
            {
                for (int i = 0; i < properties.Count; i++)
                    Columns[i].Property = properties[i];
                return;
            }
            Columns.Clear();
            ColumnHeaders.Clear();
            foreach (PropertyDescriptor property in properties)
                Columns.Add(new Column { Property = property, Header = property.DisplayName });
        }

        private List<PropertyDescriptor> GetItemProperties()
        {
            if (CollectionView is IItemProperties view && view.ItemProperties != null)
            {
                List<PropertyDescriptor> fromView = view.ItemProperties.Select(p => p.Descriptor).OfType<PropertyDescriptor>().ToList();
                if (fromView.Count > 0)
                    return fromView;
            }
            if (ItemsSource is ITypedList typed)
                return typed.GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
            object first = CollectionView?.Cast<object>().FirstOrDefault(i => i != System.Windows.Data.CollectionView.NewItemPlaceholder);
            return first == null ? null : TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>().ToList();
        }

        /// <summary>
        /// Makes the rows again from the collection view, keeping which groups were collapsed
        /// and which items were selected.
        /// </summary>
        private void LoadRows()
        {
            var collapsed = new HashSet<string>(Rows.OfType<GroupRow>().Where(g => g.IsCollapsed).Select(GroupKey));
            var selected = new HashSet<object>(Rows.Where(r => r.Selected && !(r is GroupRow)).Select(r => r.DataItem));
            Rows.Clear();
            if (CollectionView != null)
            {
                if (Columns.Count == 0)
                    GenerateColumns();
                if (CollectionView.Groups != null)
                {
                    AddGroups(CollectionView.Groups, 0, null, collapsed);
                }
                else
                {
                    foreach (object item in CollectionView)
                    {
                        if (item != System.Windows.Data.CollectionView.NewItemPlaceholder)
                            Rows.Add(new Row(item));
                    }
                }
            }
            foreach (Row row in Rows)
                row.Selected = row.DataItem != null && selected.Contains(row.DataItem);
            LoadedRows?.Invoke(this, EventArgs.Empty);
            InvalidateCells();
        }

        private void AddGroups(IEnumerable groups, int level, GroupRow parent, HashSet<string> collapsed)
        {
            foreach (CollectionViewGroup group in groups.OfType<CollectionViewGroup>())
            {
                var groupRow = new GroupRow(group, level) { ParentGroup = parent };
                groupRow.RestoreCollapsed(collapsed.Contains(GroupKey(groupRow)));
                Rows.Add(groupRow);
                if (group.IsBottomLevel)
                {
                    foreach (object item in group.Items)
                        Rows.Add(new Row(item) { ParentGroup = groupRow });
                }
                else
                {
                    AddGroups(group.Items, level + 1, groupRow, collapsed);
                }
            }
        }

        private static string GroupKey(GroupRow row)
        {
            return row.Level + ":" + row.Group.Name;
        }

        /// <summary>
        /// Makes all cells: the top-left corner and column headers in the first grid row, then a
        /// row header and the cells of each shown row. Column 0 of the WPF grid holds the row
        /// headers; a hidden column keeps its place with width 0.
        /// </summary>
        private void RefreshCells()
        {
            _refreshQueued = false;
            _rendering = true;
            try
            {
                _cells.Children.Clear();
                _cells.RowDefinitions.Clear();
                _cells.ColumnDefinitions.Clear();
                CellFactory factory = CellFactory ?? _defaultFactory;

                _cells.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                foreach (Column column in Columns)
                    _cells.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Visible ? column.Width : new GridLength(0) });

                _cells.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                AddCell(factory.CreateCell(this, CellType.TopLeft, new CellRange(0, 0)), 0, 0, 1);
                AddRowCells(factory, CellType.ColumnHeader, 0, 0);

                for (int r = 0; r < Rows.Count; r++)
                {
                    Row row = Rows[r];
                    if (!row.IsShown)
                        continue;
                    int gridRow = _cells.RowDefinitions.Count;
                    var definition = new RowDefinition();
                    _cells.RowDefinitions.Add(definition);

                    var rowCells = new List<Border>();
                    Border header = factory.CreateCell(this, CellType.RowHeader, new CellRange(r, 0));
                    AddCell(header, gridRow, 0, 1);
                    AttachClick(header, CellType.RowHeader, r, 0);
                    rowCells.Add(header);
                    rowCells.AddRange(AddRowCells(factory, CellType.Cell, r, gridRow));

                    foreach (Border cell in rowCells)
                    {
                        if (row.Foreground != null)
                            TextElement.SetForeground(cell, row.Foreground);
                        TextElement.SetFontWeight(cell, row.FontWeight);
                        if (!double.IsNaN(row.AutoSizeExtra))
                            cell.Padding = new Thickness(0, row.AutoSizeExtra / 2, 0, row.AutoSizeExtra / 2);
                    }
                    definition.Height = double.IsNaN(row.Height) ? GridLength.Auto : new GridLength(row.Height);
                    definition.MinHeight = row.MinHeight;
                }
            }
            finally
            {
                _rendering = false;
            }
        }

        /// <summary>
        /// Makes the cells of one row (grid row r, or the header row), one per visible column or
        /// one per merged range.
        /// </summary>
        private List<Border> AddRowCells(CellFactory factory, CellType cellType, int r, int gridRow)
        {
            var made = new List<Border>();
            int c = 0;
            while (c < Columns.Count)
            {
                if (!Columns[c].Visible)
                {
                    c++;
                    continue;
                }
                var range = new CellRange(r, c);
                if (MergeManager != null)
                    range = MergeManager.GetMergedRange(this, cellType, range);
                int last = Math.Min(Math.Max(Math.Max(range.Column, range.Column2), c), Columns.Count - 1);
                range.Column = c;
                range.Column2 = last;

                Border cell = factory.CreateCell(this, cellType, range);
                AddCell(cell, gridRow, c + 1, last - c + 1);
                AttachClick(cell, cellType, r, c);
                made.Add(cell);
                c = last + 1;
            }
            return made;
        }

        private void AddCell(Border cell, int gridRow, int gridColumn, int span)
        {
            Grid.SetRow(cell, gridRow);
            Grid.SetColumn(cell, gridColumn);
            Grid.SetColumnSpan(cell, span);
            _cells.Children.Add(cell);
        }

        private void AttachClick(Border cell, CellType cellType, int row, int column)
        {
            cell.MouseLeftButtonDown += (s, e) =>
            {
                if (e.Handled)
                    return;
                if (cellType == CellType.ColumnHeader)
                {
                    SortByColumn(column);
                }
                else if (row < Rows.Count && Rows[row] is GroupRow group)
                {
                    group.IsCollapsed = !group.IsCollapsed;
                }
                else
                {
                    Selection = new CellRange(row, column);
                }
                e.Handled = true;
            };
        }

        /// <summary>
        /// Sorts the view by the column's property, ascending, or descending when it was
        /// already sorted ascending by it.
        /// </summary>
        private void SortByColumn(int column)
        {
            SortingColumn?.Invoke(this, new CellRangeEventArgs(new CellRange(-1, column)));
            PropertyDescriptor property = Columns[column].Property;
            if (CollectionView == null || !CollectionView.CanSort || property == null)
                return;
            var direction = CollectionView.SortDescriptions.Any(s => s.PropertyName == property.Name && s.Direction == ListSortDirection.Ascending)
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            using (CollectionView.DeferRefresh())
            {
                CollectionView.SortDescriptions.Clear();
                CollectionView.SortDescriptions.Add(new SortDescription(property.Name, direction));
            }
        }
    }
}
