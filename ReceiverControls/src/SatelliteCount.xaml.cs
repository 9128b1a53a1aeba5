using System.Windows.Controls;
using Gnss;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for SatelliteCount.xaml
    /// </summary>
    public partial class SatelliteCount : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML; it holds no logic of its own.
        /// </summary>
        public SatelliteCount()
        {
            InitializeComponent();
        }
    }
}
