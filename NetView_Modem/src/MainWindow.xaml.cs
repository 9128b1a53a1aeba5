/*
 * Code-behind for the main window. Every RoutedCommand found in the window resources gets a class
 * command binding, and all of them feed one async dispatcher keyed by resource name, which
 * connects, disconnects or closes devices and opens links. Disconnect and close both pass the
 * device through CheckCurrentDevice and a Yes/No confirmation before awaiting its view model.
 * Closing the window is first cancelled, every device is disconnected and removed in turn, the
 * window size and modem serial settings are saved, and then Close is called again with _closeReady
 * set so that second pass goes through. The connection board and the device list deselect each
 * other, and the board restores the last protocol when it is shown again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Interop;
using System.Diagnostics;
using System.Globalization;

using C1.WPF;
using C1.WPF.FlexGrid;
using C1.WPF.Theming;
using NetView_Modem.Properties;

using Utilities;
using LocalResources;
using Controllers;
using Controllers.Connections;
using AuxControls;
using ConnectionControls;
using Communication;

namespace NetView_Modem
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Protocol remembered when the connection board hides; it is put back when the board
        /// reappears while the current protocol is Offline. It starts as Auto, so a first showing
        /// from Offline falls back to Auto.
        /// </summary>
        ConnectionProtocolType _lastProtocol = ConnectionProtocolType.Auto;

        public MainWindow()
        {
            InitializeComponent();

            // Register RoutedUICommandHandlers for each ICommand resource
            foreach (var key in Resources.Keys)
            {
                // Only RoutedCommand resources get a binding; any other resource is skipped.
                if ((Resources[key] is RoutedCommand resourceRoutedCommand))
                {
                    // The key is captured as a string so the handler can switch on it: a resource
                    // keyed "cmdConnect" reaches the cmdConnect case of Execute.
                    var commandKey = key.ToString();
                    // Bound on the class type with CanExecute always true; the handler is an async
                    // lambda, so Execute catches its own exceptions rather than letting them
                    // escape.
                    CommandManager.RegisterClassCommandBinding(GetType(),
                        new CommandBinding(resourceRoutedCommand,
                        async (s, e) => await Execute(commandKey, e), (s, e) => e.CanExecute = true)
                    );
                }
            }

            // Add the program version to the window title
            this.Title += " -  " + GetRunningVersion() + " (" + Utils.GetTimestamp().ToString("yyyy-MM") + ")";

            // init size & state
            InitWindowSize();
        }

        #region init, save window size

        private void InitWindowSize()
        {
            // A stored size is applied only after SaveWindowSize has set this flag once; until
            // then the sizes from the XAML stand.
            if (Config.Instance.WindowSizeInitialized)
            {
                // A maximized window ignores the stored width and height.
                if (Config.Instance.WindowSizeFullScreen)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    Width = Config.Instance.WindowSizeWidth;
                    Height = Config.Instance.WindowSizeHeight;
                }
            }
        }

        private void SaveWindowSize()
        {
            Config.Instance.WindowSizeInitialized = true;
            // Width and Height are truncated to whole units when stored.
            Config.Instance.WindowSizeWidth = (int)Width;
            Config.Instance.WindowSizeHeight = (int)Height;
            Config.Instance.WindowSizeFullScreen = (WindowState == WindowState.Maximized);
        }

        #endregion init, save window size


        /// <summary>
        /// Returns silently without a MainViewModel; a key matching no case does nothing, and any
        /// exception is logged instead of propagated.
        /// </summary>
        private async Task Execute(string key, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is MainViewModel mainModel))            
                return;

            try
            {
                switch (key)
                {
                    case "cmdConnect":
                        {
                            // unselect devices
                            lvDevices.SelectedItem = null;
                            // The button takes the click, so its item is selected here; the
                            // selection shows the connection board.
                            if (ItemsControl.ContainerFromElement(modeList, e.OriginalSource as DependencyObject) is ListBoxItem modeItem)
                                modeItem.IsSelected = true;

                            // e.Parameter must be a boxed ConnectionProtocolType; anything else
                            // makes the cast throw, and the catch below logs it.
                            mainModel.CommunicationViewModel.CurrentProtocol = (ConnectionProtocolType) e.Parameter;
                            break;
                        }
                    // Both keys share one handler; the device to close comes from the DataContext
                    // of the clicked element, not from the key.
                    case "cmdCloseDevice":
                    case "cmdCloseCurrentDevice":
                        {
                            await CloseCurrentDevice(e);
                            break;
                        }
                    case "cmdDisconnectCurrentDevice":
                        {
                            await DisconnectCurrentDevice(e);
                            break;
                        }

                    case "cmdNavigateUri":
                        {
                            // A parameter that is not a valid absolute URI throws here and is only
                            // logged; a valid one is handed to the shell to open.
                            var uri = new Uri(e.Parameter.ToString());
                            Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
        }

        private async Task DisconnectCurrentDevice(ExecutedRoutedEventArgs e)
        {
            // Only a connected device view model behind the clicked element goes on; for a
            // disconnected device nothing happens.
            if (!(e.OriginalSource is FrameworkElement element) || !(element.DataContext is IDeviceViewModel model) || !model.Connected)
                return;

            if (!CheckCurrentDevice(model))
                return;

            // With protocol description "Serial" and an empty CustomName the text "Serial " is
            // trimmed to "Serial".
            var str = string.Format(CultureInfo.CurrentCulture, "{0} {1}", model.Protocol.GetLocalizedDescription(), model.CustomName).Trim();

            if (DisconnectPrompt(LocalResources.Properties.Resources.DisconnectFromString, str, LocalResources.Properties.Resources.DisconnectingString))
            {
                await model.DisconnectAsync();
            }
        }

        private async Task CloseCurrentDevice(ExecutedRoutedEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement element) || !(element.DataContext is IDeviceViewModel model))
                return;

            if (!CheckCurrentDevice(model))
                return;

            var str = string.Format(CultureInfo.CurrentCulture, "{0} {1}", model.Protocol.GetLocalizedDescription(), model.CustomName).Trim();

            // The wording depends on whether the device is still connected; DisconnectAsync is
            // awaited in both cases before the view model is removed.
            if (DisconnectPrompt(model.Connected ? LocalResources.Properties.Resources.DisconnectRemoveFromString : LocalResources.Properties.Resources.RemoveString, str, LocalResources.Properties.Resources.RemovingDeviceString))
            {
                await model.DisconnectAsync();
                model.RemoveViewModel();
            }
        }

        public static bool DisconnectPrompt(string promptString, string deviceString, string header)
        {
            // promptString is a format string whose {0} receives the device text.
            var formatStr = string.Format(CultureInfo.CurrentCulture, promptString, deviceString);
            var res = UIUtilities.ShowConfirmationMessageBox(formatStr, header);
            // Only Yes counts; No or dismissing the box keeps the device.
            return res == MessageBoxResult.Yes;
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops the hyperlink's own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        // Set once every device is closed and the settings are saved; the close then goes through.
        bool _closeReady;
        // A close is being worked off; a second request meanwhile is held back.
        bool _closing;

        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            // On the second pass _closeReady is set, so the handler returns without cancelling and
            // the window closes; without a MainViewModel it closes at once.
            if (_closeReady || !(DataContext is MainViewModel mainModel))
                return;

            // The window waits for its devices: this close is cancelled and repeated at the end.
            e.Cancel = true;
            // Further close requests while the devices are being worked off are cancelled and
            // ignored.
            if (_closing)
                return;
            _closing = true;

            // The first device is read again on each pass because RemoveViewModel takes it out of
            // Devices; the loop ends when the list is empty.
            for (var d = mainModel.Devices.FirstOrDefault(); d != null; d = mainModel.Devices.FirstOrDefault())
            {
                // One device that may not close aborts the whole window close; devices already
                // removed stay removed, and _closing is reset so a later close can try again.
                if (!CheckCurrentDevice(d))
                {
                    e.Cancel = true;
                    _closing = false;
                    return;
                }

                await (d.DisconnectAsync());
                d.RemoveViewModel();
            }

            // Saving happens only once every device is gone.
            SaveWindowSize();
            SaveLastSerials();

            _closeReady = true;
            // Close raises Closing again; with _closeReady true the handler lets it through.
            Close();
        }

        /// <summary>
        /// Whether the device may be disconnected or removed now: not while its firmware is being
        /// updated, nor a receiver with a connected inner modem or a lock. Says why not.
        /// </summary>
        private bool CheckCurrentDevice(IDeviceViewModel model)
        {
            // A GNSS receiver first passes the menubar's own check, which can refuse on its own.
            if (model is Controllers.Receiver.IGnssViewModel gnss && !ReceiverControls.ReceiverMenubar.CheckGnssDevice(gnss))
                return false;

            if (!model.CanClose)
            {
                // The warning falls back to the protocol description when CustomName is empty.
                var name = string.IsNullOrEmpty(model.CustomName) ? model.Protocol.GetLocalizedDescription() : model.CustomName;
                UIUtilities.ShowWarningMessageBox(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.CannotDisconnectString, name),
                    LocalResources.Properties.Resources.DisconnectingString);
                return false;
            }
            return true;
        }

        void SaveLastSerials()
        {
            if (!(DataContext is MainViewModel mainModel))
                return;
            // Only ComPort ports with the Modem or ModemIP driver are kept; their connection-set
            // properties are written as JSON to the serial config file, an empty list if none
            // match.
            var serial = mainModel.CommunicationViewModel.Ports.Where(p => p.Port is ComPort sp && (sp.Driver == SerialDriver.Modem || sp.Driver == SerialDriver.ModemIP)).Select(p => p.GetConnectionSet().Properties).ToList();
            ConvertUtils.JsonSerializeToFile(serial, ConfigUtilities.SerialJsonConfigName);
        }

        Version GetRunningVersion()
        {
            Version version;
            // The version comes from the ClickOnce deployment; when the application is not
            // deployed that way CurrentDeployment throws and the executing assembly's version is
            // used instead.
            try
            {
                FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                version = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
            }
            catch (Exception)
            {
                version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
            return version;
        }

        // Choosing a device leaves the connect mode, which hides the connection board.
        private void lvDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the device selection to null leaves the mode list as it is.
            if (lvDevices.SelectedItem != null)
                modeList.UnselectAll();
        }

        private void ConnectionBoard_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is MainViewModel mainModel))
                return;
            
            if (ConnectionBoard.IsVisible)
            {
                // The remembered protocol is restored only over Offline; any other current
                // protocol is kept.
                if(mainModel.CommunicationViewModel.CurrentProtocol == ConnectionProtocolType.Offline)
                    mainModel.CommunicationViewModel.CurrentProtocol = _lastProtocol;
            }
            else
            {
                // Hiding remembers the protocol and clears the mode list, so the connect mode is
                // left too.
                _lastProtocol = mainModel.CommunicationViewModel.CurrentProtocol;
                modeList.UnselectAll();
            }
               
       
        }

        private void Hyperlink_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Hyperlink link))
                return;
            // Opens the link on mouse down; the event is not marked handled here.
            Process.Start(new ProcessStartInfo(link.NavigateUri.AbsoluteUri));
        }

        private void ContentPresenter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void content_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void ContentPresenter_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void C1FlexGrid_SelectionChanged(object sender, CellRangeEventArgs e)
        {

        }

        private void ContentPresenter_DataContextChanged_2(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void content_Unloaded_2(object sender, RoutedEventArgs e)
        {

        }
    }
}
