using System.Windows.Controls;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for AnglesInfoDuo.xaml
	/// </summary>
	public partial class AnglesInfoDuo : UserControl
	{
		/// <summary>
		/// Loads the markup from AnglesInfoDuo.xaml, which declares no child elements.
		/// </summary>
		public AnglesInfoDuo()
		{
			InitializeComponent();
		}
	}
}
