/*
 * Code-behind for a WPF user control that loads its XAML layout; its DataContext-change handler is
 * empty, so such changes run no code here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for ComInterfacesControl.xaml
    /// </summary>
    public partial class ComInterfacesControl : UserControl
    {
        public ComInterfacesControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
