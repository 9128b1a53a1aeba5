using System.Windows.Controls;

namespace ReceiverControls
{
    // Logica di interazione per GreisTileControl.xaml
    public partial class GreisTileControl : UserControl
    {
        /// <summary>
        /// Has no code beyond InitializeComponent; its XAML holds an empty Grid.
        /// </summary>
        public GreisTileControl()
        {
            InitializeComponent();
        }
    }
}
