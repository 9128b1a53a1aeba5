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
		/// Shows the antenna and cycle-slip columns of the inner table (satTable in the XAML) when the
		/// epoch carries those messages.
		/// </summary>
		internal void UpdateTable(EpochInfo epoch)
		{
			satTable.UpdateTable(epoch.An != null, epoch.Sc != null);
		}

	}
}
