using System.Windows.Controls;

namespace GnssSpectraControls
{
    /// <summary>
    /// Shows the signal summary (satellites, mean SN, elevation and SN loss) of the band on the
    /// chart.
    /// </summary>
    public partial class SpectrumStatisticControl : UserControl
    {
        public SpectrumStatisticControl()
        {
            InitializeComponent();
        }
    }
}
