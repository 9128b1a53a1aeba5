using System.Windows;
using System.Windows.Controls;

namespace SpectraControls
{
	/// <summary>
	/// Логика взаимодействия для DevicesControl.xaml
	/// </summary>
	public partial class DevicesControl : UserControl
	{
		/// <summary>
		/// Code-behind only loads the XAML, which holds one text block.
		/// </summary>
		public DevicesControl()
		{
			InitializeComponent();
		}
	}
}
