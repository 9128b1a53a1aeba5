using System.Windows.Controls;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for SatelliteCountGroup.xaml
    /// </summary>
    public partial class SatelliteCountGroup : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML; it holds no logic of its own.
        /// </summary>
        public SatelliteCountGroup()
        {
            InitializeComponent();
        }
    }
}
