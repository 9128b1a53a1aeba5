/*
 * Holds the remote connection setup view, whose layout comes from InitializeComponent; selection
 * changes in its combo box are routed to SetEdited, as in the CAN setup control.
 */
namespace ConnectionControls.Connections
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConnectionSetupRemote.xaml
    /// </summary>
    public partial class ConnectionSetupRemote : UserControl
    {
        public ConnectionSetupRemote()
        {
            this.InitializeComponent();
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SetEdited(true);
        }

        private void SetEdited(bool edit)
        {
        }
    }
}
