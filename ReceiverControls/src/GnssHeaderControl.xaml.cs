/*
 * Lets the user reveal the name text box by double-clicking the label; the box is collapsed again
 * when it loses focus or Return is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReceiverControls
{
    // Logica di interazione per GnssHeaderControl.xaml
    public partial class GnssHeaderControl : UserControl
    {
        public GnssHeaderControl()
        {
            InitializeComponent();
        }

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            nameTb.Visibility = Visibility.Visible;
        }

        private void NameTb_LostFocus(object sender, RoutedEventArgs e)
        {
            nameTb.Visibility = Visibility.Collapsed;
        }

        private void NameTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return collapses the box; other keys, including Escape, leave it open.
            if (e.Key == Key.Return)
            {
                nameTb.Visibility = Visibility.Collapsed;
            }
        }
    }
}
