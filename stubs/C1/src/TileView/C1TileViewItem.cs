// Stand-in for ComponentOne C1.WPF (C1.WPF.TileView), written from the project's calls: the
// look is in Themes/TileView.xaml.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF.TileView
{
    /// <summary>
    /// One tile: a header and its content. While maximized it shows ContentMaximized when that is
    /// set; while minimized it shows only its header. The header button maximizes the tile or
    /// puts it back among the others.
    /// </summary>
    [TemplatePart(Name = "PART_MaximizeButton", Type = typeof(ButtonBase))]
    public class C1TileViewItem : HeaderedContentControl
    {
        public static readonly DependencyProperty ContentMaximizedProperty =
            DependencyProperty.Register(nameof(ContentMaximized), typeof(object), typeof(C1TileViewItem));

        public static readonly DependencyProperty TiledStateProperty =
            DependencyProperty.Register(nameof(TiledState), typeof(TiledState), typeof(C1TileViewItem),
                new FrameworkPropertyMetadata(TiledState.Tiled, OnTiledStateChanged));

        private ButtonBase _maximizeButton;

        static C1TileViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TileViewItem), new FrameworkPropertyMetadata(typeof(C1TileViewItem)));
        }

        public object ContentMaximized
        {
            get { return GetValue(ContentMaximizedProperty); }
            set { SetValue(ContentMaximizedProperty, value); }
        }

        public TiledState TiledState
        {
            get { return (TiledState)GetValue(TiledStateProperty); }
            set { SetValue(TiledStateProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_maximizeButton != null)
                _maximizeButton.Click -= MaximizeButton_Click;
            base.OnApplyTemplate();
            _maximizeButton = GetTemplateChild("PART_MaximizeButton") as ButtonBase;
            if (_maximizeButton != null)
                _maximizeButton.Click += MaximizeButton_Click;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            TiledState = TiledState == TiledState.Maximized ? TiledState.Tiled : TiledState.Maximized;
        }

        private static void OnTiledStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = (C1TileViewItem)d;
            (ItemsControl.ItemsControlFromItemContainer(tile) as C1TileView)?.OnItemStateChanged(tile, (TiledState)e.NewValue);
        }
    }
}
