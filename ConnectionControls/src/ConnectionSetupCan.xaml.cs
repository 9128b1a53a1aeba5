/*
 * Edits the CAN id settings of a ConnectionSet held as the DataContext. When the DataContext
 * changes, the ids stored in the set, or the CAN default ids if none are stored, are pushed into
 * the Ids child control. While this control is loaded, each change in that child is written back
 * into the set's Properties under the ids key. Combo box and check box edits go to SetEdited, as
 * id edits do.
 */
namespace ConnectionControls.Connections
{
    using System.Windows;
    using System.Windows.Controls;
    using Communication;

    /// <summary>
    /// Interaction logic for ConnectionSetupCan.xaml
    /// </summary>
    public partial class ConnectionSetupCan : UserControl
    {
        public ConnectionSetupCan()
        {
            this.InitializeComponent();
        }
         
        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SetEdited(true);
        }

        private void CheckBoxClick(object sender, RoutedEventArgs e)
        {
            this.SetEdited(true);
        }

        private void IdsOnChange(object sender, System.EventArgs e)
        {
            ConnectionSet connectionSet = this.DataContext as ConnectionSet;
            if (connectionSet != null)
            {
                // Replaces the whole ids entry with the child's freshly serialized list; if the
                // DataContext is not a ConnectionSet, the change is not stored.
                connectionSet.Properties[Constants.IDS] = this.Ids.data;
            }

            this.SetEdited(true);
        }

        private void SetEdited(bool edit)
        {
            object dataContext = this.DataContext;
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and unsubscribing on Unloaded means write-backs only happen
            // while the control is loaded.
            this.Ids.OnChange += this.IdsOnChange;
        }

        private void UserControlUnLoaded(object sender, RoutedEventArgs e)
        {
            this.Ids.OnChange -= this.IdsOnChange;
        }

        private void ConnectionSetupCanOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ConnectionSet connectionSet = this.DataContext as ConnectionSet;
            if (connectionSet != null)
            {
                // A CanConnectionSet starts with empty Properties; the CAN default ids are shown then.
                string ids;
                this.Ids.data = connectionSet.Properties.TryGetValue(Constants.IDS, out ids) ? ids : ConnectionSet.GeCanDictionary()[Constants.IDS];
            }
        }
    }
}
