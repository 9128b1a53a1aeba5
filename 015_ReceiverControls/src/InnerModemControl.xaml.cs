using System.Windows;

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
    }
}
