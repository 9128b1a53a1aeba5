using System.Windows.Controls;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for CompassControl.xaml
	/// </summary>
	public partial class CompassControl: UserControl
	{
		/// <summary>
		/// Loads the markup from CompassControl.xaml, which declares no child elements.
		/// </summary>
		public CompassControl()
		{
			InitializeComponent();
		}
	}
}
