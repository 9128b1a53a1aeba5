using System.Windows.Controls;
using Gnss;
using GnssSpectraData;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for SatTableWithSpoofingControl.xaml
	/// </summary>
	public partial class SatTableWithSpoofingControl: UserControl
	{
		public SatTableWithSpoofingControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Forwards the epoch to the inner table declared as satTable in the XAML.
		/// </summary>
		internal void UpdateTable(EpochInfo epoch)
		{
			satTable.UpdateTable(epoch);
		}

	}
}
