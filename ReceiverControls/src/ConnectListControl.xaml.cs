/*
 * Lists sessions and lets the user close one after confirming. The constructor binds each
 * RoutedCommand found in the control's resources to Execute, passing its resource key. Execute
 * handles only "cmdCloseChannel" and only when the DataContext is a GnssViewModel.
 * DisconnectChannel takes the SessionInfo from the clicked element, asks through DisconnectPrompt,
 * and closes the session by its Uuid.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Controllers.Receiver;
using AuxControls;
using LocalResources.Properties;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Globalization;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// This User Control have functionality to list and disconnect connections
    /// </summary>
    public partial class ConnectListControl
    {      
        public ConnectListControl()
        {
            InitializeComponent();
            foreach (var key in Resources.Keys)
            {
                if (!(Resources[key] is RoutedCommand)) continue;
                // The key is copied per iteration so each handler keeps its own resource key.
                var keyStr = key.ToString();
                // CanExecute is always true, so these commands are never disabled.
                var commandBinding = new CommandBinding((RoutedCommand)Resources[key],
                    async (s, e) => { await Execute(keyStr, e); },  (s, e) => e.CanExecute = true);
                CommandBindings.Add(commandBinding);
            }
        }

        private async Task Execute(string key, ExecutedRoutedEventArgs e)
        {
            var model = DataContext as GnssViewModel;
            if (model == null) return;
            try
            {
                if (key == "cmdCloseChannel")
                    await DisconnectChannel(model, e.OriginalSource);
            }
            catch (Exception ex)
            {
                // Failures are logged here so they do not escape the async command handler.
                Logger.TraceError(ex);
            }
        }

        private async Task DisconnectChannel(GnssViewModel model, object sender)
        {
            var session = (sender as FrameworkElement).DataContext as Gnss.SessionInfo;
            // Clicks on elements whose DataContext is not a SessionInfo do nothing.
            if (session == null) return;
            await Dispatcher.Invoke(async () =>
            {
                // The prompt shows "Info - CurTerm", and the session is closed only if the user
                // confirms.
                if (DisconnectPrompt(string.Format(CultureInfo.CurrentCulture, @"{0} - {1}", session.Info, session.CurTerm)))
                    await model.CloseSessionAsync(session.Uuid);
            });
        }

        /// <summary>
        /// This method shows a message box to confirm the disconnection
        /// </summary>
        /// <param name="connectionTempPort">Connection to verify for disconnect</param>
        /// <returns>If the user accepted the disconnection</returns>
        public static bool DisconnectPrompt(string connectionTempPort)
        {
            // Returns true only for a Yes answer; any other result cancels.
            return UIUtilities.ShowConfirmationMessageBox(string.Format(CultureInfo.CurrentCulture, LocalResources.Properties.Resources.DisconnectFromString, connectionTempPort), LocalResources.Properties.Resources.DisconnectingString) == MessageBoxResult.Yes;
        }
    }
}
