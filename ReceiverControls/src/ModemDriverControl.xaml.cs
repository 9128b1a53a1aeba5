using System.Windows.Controls;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for ModemDriverControl.xaml
    /// </summary>
    public partial class ModemDriverControl : UserControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ModemDriverControl()
        {
            // Everything shown and bound is declared in the XAML loaded here.
            InitializeComponent();
        }
    }
}
