/*
 * Shows the nameTb text box for editing when the label is double-clicked, and hides it again when
 * the box loses focus or Return is pressed. Hiding uses Collapsed rather than Hidden, so the box
 * also gives up its layout space.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for MinTileControl.xaml
    /// </summary>
#pragma warning disable
    public partial class MinTileControl : UserControl
#pragma warning restore
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public MinTileControl()
        {
            InitializeComponent();
        }
            #pragma warning disable
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            nameTb.Visibility = System.Windows.Visibility.Visible;
        }

        private void NameTb_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            nameTb.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void NameTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return ends editing here. Any other key, Escape included, leaves the box open
            // until focus moves elsewhere.
            if( e.Key == Key.Return)
            {
                nameTb.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
         #pragma warning restore
    }
}
