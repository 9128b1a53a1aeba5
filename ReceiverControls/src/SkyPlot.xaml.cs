/*
 * Shows a square sky plot made of one SkyPlotSatSystem layer per satellite system. GridSizeChanged
 * sizes squareHolder to the smaller side of its grid. On Loaded, AllSystems decides whether the
 * system selector is hidden with all system checkboxes ticked, or shown. Filter passes an antenna
 * filter down to every system layer.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ReceiverControls.Properties;
using Resources = LocalResources.Resources;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for SkyPlot.xaml
	/// </summary>
	public partial class SkyPlot: UserControl
	{
		/// <summary>
		/// Registered as a dependency property so it can be set or bound from XAML; it defaults to
		/// false.
		/// </summary>
		public static readonly DependencyProperty AllSystemsProperty =
			DependencyProperty.Register("AllSystems", typeof(bool), typeof(SkyPlot),
				new UIPropertyMetadata(false));

		public SkyPlot()
		{
			InitializeComponent();
		}

		private void AntennaFilter_CollectionChanged(object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			Debug.WriteLine("AntennaFilter changed");
		}

		private void GridSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var grid = sender as Grid;
			// Takes the smaller side so the holder stays square: a 400×300 grid gives 300.
			var side = grid != null && grid.ActualHeight > grid.ActualWidth ? grid.ActualWidth : grid.ActualHeight;
			squareHolder.Height = side;
			squareHolder.Width = side;
		}

		public bool AllSystems
		{
			get { return (bool) GetValue(AllSystemsProperty); }
			set { SetValue(AllSystemsProperty, value); }
		}

		private void UserControlLoaded(object sender, RoutedEventArgs e)
		{
			Debug.WriteLine("SkyPlot loaded");
			// Read only on Loaded; changing AllSystems later does not redo this setup.
			if(AllSystems)
			{
				SystemSelector.Visibility = Visibility.Collapsed;
				CheckGPS.IsChecked = true;
				CheckGLO.IsChecked = true;
				CheckGAL.IsChecked = true;
				CheckSB. IsChecked = true;
				CheckQZSS. IsChecked = true;
				CheckCOMPASS. IsChecked = true;
				CheckLBand.IsChecked = true;
				CheckUNKNOWN.IsChecked = true;
			}
			else
			{
				SystemSelector.Visibility = Visibility.Visible;
			}
		}

		internal void Filter(IEnumerable<char> filter)
		{
			// Children that are not SkyPlotSatSystem are skipped. AntennaFilter is a plain
			// property, so each layer uses the new filter only when its view next filters.
			foreach(var item in squareHolder.Children)
			{
				var sps = item as SkyPlotSatSystem;
				if (sps == null) continue;
				sps.AntennaFilter = filter;
			}

		}
	}
}
