using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Controllers.Receiver;
using Controllers.Terminal;
using Gnss;

namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// Lets the console take over one of the open terminal connections: the terminal itself when
    /// it is the DataContext, or one chosen from the receiver's device list; or one of the
    /// receiver's own sessions, captured in manual mode until another is chosen or the console
    /// closes.
    /// </summary>
    public partial class CaptureToolbarControl : UserControl, INotifyPropertyChanged
    {
        private TerminalViewModel _terminal;

        public event PropertyChangedEventHandler PropertyChanged;

        public CaptureToolbarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The terminal chosen; null when none is.
        /// </summary>
        public TerminalViewModel Terminal
        {
            get { return _terminal; }
            private set
            {
                if (_terminal == value)
                    return;
                _terminal = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Terminal)));
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is TerminalViewModel)
            {
                terminals.ItemsSource = new[] { (TerminalViewModel)DataContext };
                terminals.SelectedIndex = 0;
            }
            else if (DataContext is IGnssViewModel && ((IGnssViewModel)DataContext).GnssModels != null)
            {
                // Only the terminals among the open devices; the view follows the list as
                // devices come and go.
                ICollectionView view = new CollectionViewSource { Source = ((IGnssViewModel)DataContext).GnssModels }.View;
                view.Filter = device => device is TerminalViewModel;
                terminals.ItemsSource = view;
            }
            else
            {
                terminals.ItemsSource = null;
            }
        }

        private void Terminals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Terminal = terminals.SelectedItem as TerminalViewModel;
        }

        private async void Sessions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as GnssViewModel;
            var session = sessions.SelectedItem as SessionInfo;
            if (model == null || session == null || session.Uuid.Equals(model.ManualCaptured?.Uuid))
                return;
            Terminal = await model.CaptureManualAsync(session.Uuid);
        }

        private async void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as GnssViewModel;
            if (model == null || model.ManualCaptured == null)
                return;
            Terminal = null;
            sessions.SelectedItem = null;
            await model.ReleaseManualAsync();
        }
    }
}
