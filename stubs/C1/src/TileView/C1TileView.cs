// Stand-in for ComponentOne C1.WPF (C1.WPF.TileView), written from the project's calls: an
// ItemsControl whose panel (TileViewPanel) lays the tiles out.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.TileView
{
    /// <summary>
    /// Shows its C1TileViewItems as equal tiles, or one of them (MaximizedItem) large with the
    /// rest in a strip on the MinimizedItemsPosition side.
    /// </summary>
    public class C1TileView : ItemsControl
    {
        public static readonly DependencyProperty MaximizedItemProperty =
            DependencyProperty.Register(nameof(MaximizedItem), typeof(object), typeof(C1TileView),
                new FrameworkPropertyMetadata(null, OnMaximizedItemChanged));

        public static readonly DependencyProperty MinimizedItemsPositionProperty =
            DependencyProperty.Register(nameof(MinimizedItemsPosition), typeof(Dock), typeof(C1TileView),
                new FrameworkPropertyMetadata(Dock.Right, OnLayoutChanged));

        /// <summary>
        /// Set while the tiles' states are brought in line with MaximizedItem, so their own
        /// change handlers do not call back.
        /// </summary>
        private bool _syncingStates;

        static C1TileView()
        {
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(TileViewPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(C1TileView), new FrameworkPropertyMetadata(panel));
        }

        /// <summary>
        /// Raised after MaximizedItem changed; NewValue is the new maximized tile or null.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> MaximizedItemChanged;

        public object MaximizedItem
        {
            get { return GetValue(MaximizedItemProperty); }
            set { SetValue(MaximizedItemProperty, value); }
        }

        public Dock MinimizedItemsPosition
        {
            get { return (Dock)GetValue(MinimizedItemsPositionProperty); }
            set { SetValue(MinimizedItemsPositionProperty, value); }
        }

        /// <summary>
        /// The panel showing the tiles, once it has been created.
        /// </summary>
        internal TileViewPanel Panel { get; set; }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TileViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TileViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            SyncState((C1TileViewItem)element, item);
        }

        /// <summary>
        /// A tile asks to be maximized or gives its maximized state up.
        /// </summary>
        internal void OnItemStateChanged(C1TileViewItem tile, TiledState state)
        {
            if (_syncingStates)
                return;
            object item = ItemContainerGenerator.ItemFromContainer(tile);
            if (item == DependencyProperty.UnsetValue)
                item = tile;
            if (state == TiledState.Maximized)
            {
                MaximizedItem = item;
            }
            else if (Equals(MaximizedItem, item))
            {
                MaximizedItem = null;
            }
            else
            {
                SyncState(tile, item);
            }
        }

        private void SyncState(C1TileViewItem tile, object item)
        {
            object maximized = MaximizedItem;
            _syncingStates = true;
            try
            {
                if (maximized == null)
                    tile.TiledState = TiledState.Tiled;
                else
                    tile.TiledState = Equals(item, maximized) ? TiledState.Maximized : TiledState.Minimized;
            }
            finally
            {
                _syncingStates = false;
            }
        }

        private static void OnMaximizedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (C1TileView)d;
            foreach (object item in view.Items)
            {
                var tile = view.ItemContainerGenerator.ContainerFromItem(item) as C1TileViewItem ?? item as C1TileViewItem;
                if (tile != null)
                    view.SyncState(tile, item);
            }
            view.Panel?.InvalidateMeasure();
            view.MaximizedItemChanged?.Invoke(view, new PropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1TileView)d).Panel?.InvalidateMeasure();
        }
    }
}
