using System.Windows.Controls;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for DataLinksControl.xaml
    /// </summary>
    public partial class DataLinksControl : UserControl
    {
        public DataLinksControl()
        {
            // This only loads the XAML, an empty Grid. No bindings or handlers are set up here.
            InitializeComponent();
        }
    }
}
