/*
 * Hosts a tile view of receiver panels and handles its user interaction. The position of minimized
 * tiles is read from Config.Instance at load and written back when a position button is clicked.
 * The panel for a maximized tile is created on demand the first time that tile is maximized and
 * kept afterwards. ExecuteAdHoc switches to the parameters tile and forwards the call to its
 * Parameters panel. Hiding the tile view ends the view model's epoch stream while the receiver is
 * connected.
 */
using C1.WPF;
using C1.WPF.TileView;
using Controllers.Receiver;
using Gnss;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;

namespace ReceiverControls
{
    // Logica di interazione per FullViewControl.xaml
    public partial class FullViewControl : UserControl
    {
        private int _cashSelection;

        public FullViewControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Utilities.Logger.TraceInfo("FullViewControl loaded ");
            // Restores the saved position; a missing or unrecognized value leaves the tile view's
            // default in place.
            SetTilesPosition(Config.Instance.TilesPosition);
        }

        private void tileView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Utilities.Logger.TraceInfo("tileView_Unloaded IsVisibleChanged " + tileView.IsVisible + " sat loaded " + satControl.IsLoaded);
            // Only the change to hidden matters. Each guard below returns early, so the stream is
            // ended only when the satellite control has loaded, the data context is an
            // IGnssViewModel, the receiver is connected and the epoch stream is linked.
            if (tileView.IsVisible)
                return;
            if (!satControl.IsLoaded)
                return;
            IGnssViewModel dc = this.DataContext as IGnssViewModel;
            if (dc == null)
                return;

            if (dc.Connected && dc.EpochStream.IsLinked)
            {
                Utilities.Logger.TraceInfo("tileView_Unloaded IsVisibleChanged EpochStreamComplete ");
                dc.EpochStreamComplete();
            }
        }

        private void tile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Utilities.Logger.TraceInfo("tile_MouseDoubleClick ");
            C1TileViewItem tile = sender as C1TileViewItem;
            if (tile == null)
                return;
            // Double-clicking a tile that is already maximized is ignored rather than setting its
            // state again.
            if (tile.TiledState == TiledState.Maximized)
                return;
            tile.TiledState = TiledState.Maximized;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;
            // Tag must be non-null and hold Top, Bottom, Left or Right. The enum name saved next
            // round-trips through SetTilesPosition, and an unknown tag just saves the current
            // position again.
            SetTilesPosition(btn.Tag.ToString());
            Config.Instance.TilesPosition = tileView.MinimizedItemsPosition.ToString();
        }

        private void SetTilesPosition(string position)
        {
            // Matching is exact and case-sensitive; any other string, including null, leaves
            // MinimizedItemsPosition unchanged.
            switch (position)
            {
                case "Top":
                    {
                        tileView.MinimizedItemsPosition = C1.WPF.Dock.Top;
                    }
                    break;
                case "Bottom":
                    {
                        tileView.MinimizedItemsPosition = C1.WPF.Dock.Bottom;
                    }
                    break;
                case "Left":
                    {
                        tileView.MinimizedItemsPosition = C1.WPF.Dock.Left;
                    }
                    break;
                case "Right":
                    {
                        tileView.MinimizedItemsPosition = C1.WPF.Dock.Right;
                    }
                    break;
            }
        }

        private void WindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The modifier state must be exactly Control, so Ctrl+Shift+U does not toggle; keys
            // without that exact modifier are left unhandled.
            if (e.KeyboardDevice.Modifiers != ModifierKeys.Control)
            {
                e.Handled = false;
                return;
            }
            // Ctrl+U toggles the menu bar's file upload entry between visible and collapsed.
            if (e.Key == Key.U)
            {
                if (menuBar.fileUpload.Visibility == Visibility.Visible)
                {
                    menuBar.fileUpload.Visibility = Visibility.Collapsed; return;
                }
                menuBar.fileUpload.Visibility = Visibility.Visible;
                return;
            }
        }

        private void SatControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Tests IsVisible, not Visibility, so if fullInfo is hidden only because an ancestor
            // is hidden, it is set to Visible.
            fullInfo.Visibility = fullInfo.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void tileView_MaximizedItemChanged(object sender, PropertyChangedEventArgs<object> e)
        {
            // Builds the maximized panel on demand from the tile name. A tile whose content is
            // already of the right type keeps its existing instance and state, and names not
            // listed here get no content.
            C1TileViewItem tile = e.NewValue as C1TileViewItem;
            if (tile == null || tile.Name == null)
                return;
            Utilities.Logger.TraceInfo("FullViewControl tileView_MaximizedItemChanged " + tile.Name);
            string name = tile.Name.ToString();
            switch (name)
            {
                case "paramTile" :
                    {
                        if (!(tile.ContentMaximized is Parameters))
                            tile.ContentMaximized = new Parameters();
                    }  break;
                case "filesTile":
                    {
                        if (!(tile.ContentMaximized is FileViewControl))
                            tile.ContentMaximized = new FileViewControl();
                    }
                    break;
                case "specTile":
                    {
                        if (!(tile.ContentMaximized is SpecControl ))
                            tile.ContentMaximized = new SpecControl();
                    }
                    break;
                case "spoofTile":
                    {
                        if (!(tile.ContentMaximized is Spoofing.SpoofDetectControl))
                            tile.ContentMaximized = new Spoofing.SpoofDetectControl();
                    }
                    break;
                case "modemTile":
                    {
                        if (!(tile.ContentMaximized is ModemsControl))
                            tile.ContentMaximized = new ModemsControl();
                     }
                    break;
                case "calibTile":
                    {
                        if (!(tile.ContentMaximized is CalibrateControl ))
                            tile.ContentMaximized = new CalibrateControl();
                    }
                    break;
                case "optTile":
                    {
                        if (!(tile.ContentMaximized is OptionControl ))
                            tile.ContentMaximized = new OptionControl();
                    }
                    break;
                case "outputTile":
                    {
                        if (!(tile.ContentMaximized is OutputControl))
                            tile.ContentMaximized = new OutputControl();
                    }
                    break;
                case "greisTile":
                    {
                        if (!(tile.ContentMaximized is ReceiverControls.ManualConsole.ManualInput))
                            tile.ContentMaximized = new ReceiverControls.ManualConsole.ManualInput();
                    }
                    break;
                case "rtTile":
                    {
                        if (!(tile.ContentMaximized is RTLoggerControl))
                            tile.ContentMaximized = new RTLoggerControl();
                    }
                    break;
            }
        }

        internal void ExecuteAdHoc()
        {
            // Does nothing unless some tile is currently maximized.
            C1TileViewItem tile = tileView.MaximizedItem as C1TileViewItem;
            if (tile == null)
                return;
            if (tile.Name != "paramTile")
            {
                NavigateTile("paramTile");
            }

            // MaximizedItem is read again after the navigation. The action runs only if the
            // maximized tile's content is a Parameters panel; otherwise the call silently does
            // nothing.
            tile = tileView.MaximizedItem as C1TileViewItem;
            Parameters par;
            if (tile != null)
            {
                par = tile.ContentMaximized as Parameters;
                if (par != null)
                {
                    par.ExecuteAdHoc();
                }
            }
        }

        private void NavigateTile(string name)
        {
            C1TileViewItem selectedTile = null;
            // Every item must be a C1TileViewItem, since the foreach cast throws otherwise. The
            // first tile with a matching Name wins, and no match leaves the maximized tile
            // unchanged.
            foreach (C1TileViewItem tile in tileView.Items)
            {
                if (tile.Name == name)
                {
                    selectedTile = tile;
                    break;
                }
            }
            if (selectedTile != null)
                tileView.MaximizedItem = selectedTile;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
