/*
 * Binds every RoutedCommand in the control's resources to Execute, passing its resource key, and
 * reports progress through the IGnssViewModel set as DataContext. Only the cmdRefresh key does
 * work, reloading options; a visible control runs it on load.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.C1Chart;
using Utilities;
using Controllers.Receiver;
using NetInterfaces;
using Controllers;
using LocalResources;
using System.Windows.Threading;

namespace ReceiverControls
{
    public partial class OptionControl
    {
        public OptionControl()
        {
            this.InitializeComponent();

            foreach (var key in this.Resources.Keys)
            {
                var command = this.Resources[key] as RoutedCommand;

                if (command != null)
                {
                    var keyStr = key.ToString();
                    // CanExecute is always true, so a missing connection is reported by Execute
                    // through StartError rather than by disabling the command.
                    this.CommandBindings.Add(new CommandBinding(command, async (s, e) => await this.Execute(keyStr), (s, e) => e.CanExecute = true));
                }
            }
        }

        public async Task Execute(string key)
        {
            IGnssViewModel viewModel = this.DataContext as IGnssViewModel;
            if (viewModel == null)
                return;

            if (viewModel.Connected == false)
            {
                viewModel.StartError(LocalResources.Properties.Resources.NotConnectionsString);
                return;
            }

            // StartAction is paired with FinishAction on both the success and exception paths, and
            // any key other than cmdRefresh still finishes as Completed.
            viewModel.StartAction(ReceiverAction.GetOption);
            try
            {
                if (key == "cmdRefresh")
                {
                    await this.RefreshOptions(viewModel);
                }

                viewModel.FinishAction(OperationResult.Completed);

            }
            catch (Exception ex)
            {
                viewModel.FinishAction(OperationResult.Error);

                Logger.TraceError(ex);
            }
        }

        public async Task RefreshOptions(IGnssViewModel viewModel)
        {
            await viewModel.LoadOptions();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
                // The returned task is not awaited; Execute catches and logs its own exceptions.
                this.Execute("cmdRefresh");
            }
        }

    }
}
