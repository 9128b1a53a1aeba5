/*
 * Draws one satellite system's layer of the sky plot, using a view filter that accepts only the
 * satellites meant for this layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using DorvoTor;
using DorvoTor.Enums;
using ReceiverControls.Properties;
using Resources = LocalResources.Resources;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for SkyPlotSatSystem.xaml
	/// </summary>
	public partial class SkyPlotSatSystem: UserControl
	{
		public IEnumerable<char> AntennaFilter { get; set; }

		public SkyPlotSatSystem()
		{
			InitializeComponent();
		}

		private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
		{
			// Accepts a row only when it has azimuth text, its antenna is in AntennaFilter (a null
			// filter allows any antenna), and its SatSys equals the SatSystem held in Tag. A null
			// Tag rejects every row.
			e.Accepted = e.Item is SatInfoDisplay s
			     && !string.IsNullOrEmpty(s.AzDisplay)
			     && (AntennaFilter == null || AntennaFilter.Contains(s.Antenna))
			     && Tag != null && s.SatSys == (SatSystem)Tag;
		}
	}
}
