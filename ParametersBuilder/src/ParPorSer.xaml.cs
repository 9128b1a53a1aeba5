/*
 * Sets up one group headed "Serial" plus a letter. Init gathers the controls under LayoutRoot into
 * the Items list, and names the group. Every IControlContainer query then hands that list to a
 * ControlContainer helper, so the queries see an empty list until Init runs.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Controllers;

namespace ParametersBuilder
{
	/// <summary>
	/// Interaction logic for ParPortSer.xaml
	/// </summary>
	public partial class ParPortSer : ItemsControl, IControlContainer
	{
		/// <summary>
		/// Starts empty and is replaced by Init. The queries below read it through Items.
		/// </summary>
		List<object> _items = new List<object>();

		public ParPortSer()
		{
			this.InitializeComponent();
		}

		#region IControlContainer Members

		public string Label { get; set; }
		public object Content { get; set; }
		public bool IsLoaded { get; set; }
		public bool IsTabContainer { get; set; }
		public TabControl TabControl { get; set; }

		public IEnumerable Items
		{
			get { return _items; }
			set { }
		}

		public bool IsCollapsed
		{
			get { return this.Visibility == Visibility.Collapsed; }
		}

		public Dictionary<string, ControlBase> GetControls()
		{
			return ControlContainer.getControls(Items, false);
		}

		/// <summary>
		/// Same walk as GetControls, but with the flag set to true.
		/// </summary>
		public Dictionary<string, ControlBase> GetEditedControls()
		{
			return ControlContainer.getControls(Items, true);
		}

		public Dictionary<string, ControlBase> GetConfigurationControls()
		{
			return ControlContainer.GetConfigurationControls(Items);
		}

		public Dictionary<string, ControlBase> GetReadOnlyControls()
		{
			return ControlContainer.GetReadOnlyControls(Items);
		}

		public void Init(IControlContainer container, int index)
		{
			// Passes "/a", and "/" plus this group's letter, along with the outer container. For
			// index 1 that is "/b".
			_items = DatumHelper.ParSearchControls(this.LayoutRoot, container, "/a", "/" + IndexToChar(index));
			Group.Header = "Serial " + IndexToChar(index);
			this.Label = "Serial " + IndexToChar(index);
		}

		private static char IndexToChar(int index)
		{
			// Adds the character code of 'a' (97), so 0 maps to 'a' and 2 maps to 'c'.
			return (char)(index + 97);
		}

		public Dictionary<string, ControlBase> GetDependentControls()
		{
			return ControlContainer.GetDependentControls(Items);
		}

		#endregion
	}
}
