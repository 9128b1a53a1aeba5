using System.Windows.Controls;

namespace ReceiverControls
{
    // Logica di interazione per GotControl.xaml
    public partial class GotControl : UserControl
    {
        /// <summary>
        /// Has no behaviour of its own; its XAML holds an empty Grid.
        /// </summary>
        public GotControl()
        {
            InitializeComponent();
        }
    }
}
