using System.Windows.Controls;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for AnglesInfo.xaml
	/// </summary>
	public partial class AnglesInfo: UserControl
	{
		/// <summary>
		/// Loads the markup from AnglesInfo.xaml, which declares no child elements.
		/// </summary>
		public AnglesInfo()
		{
			InitializeComponent();
		}
	}
}
