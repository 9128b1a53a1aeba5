using System;
using System.Threading.Tasks;
using System.Windows;
using Communication.Radio;
using Controllers.Modem;
using Utilities;

namespace ReceiverControls
{
    /// <summary>
    /// State, pairing and route of a modem (an IModemViewModel as DataContext), e.g. the one
    /// reached through a daisy chain.
    /// </summary>
    public partial class InnerModemControl
    {
        public InnerModemControl()
        {
            InitializeComponent();
            routes.ItemsSource = Enum.GetValues(typeof(DataInterface));
        }

        public void HidePairingPanel()
        {
            pairingPanel.Visibility = Visibility.Collapsed;
        }

        public void HideSetRoutePanel()
        {
            setRoutePanel.Visibility = Visibility.Collapsed;
        }

        public void SetOemIcon()
        {
            head.SetOemIcon();
        }

        private async void PairClick(object sender, RoutedEventArgs e)
        {
            await Run(model => model.CheckPaired());
        }

        private async void SetRouteClick(object sender, RoutedEventArgs e)
        {
            await Run(model => model.SetModemRoute());
        }

        private async void ReadRouteClick(object sender, RoutedEventArgs e)
        {
            await Run(model => model.CheckRoute());
        }

        /// <summary>
        /// A failure is logged and shown in the modem's Info.
        /// </summary>
        private async Task Run(Func<IModemViewModel, Task> action)
        {
            if (!(DataContext is IModemViewModel model)) return;
            try
            {
                await action(model);
            }
            catch (Exception ex)
            {
                model.Info = ex.Message;
                Logger.TraceError(ex);
            }
        }
    }
}
