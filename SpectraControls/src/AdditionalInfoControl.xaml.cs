/*
 * Shows a title, a date, spectrum conditions with a device list, and statistics for a set of
 * spectra by setting text and data contexts on child controls from its XAML. The status panel is
 * shown once a date or status is set and is hidden again by ClearStatus.
 */
using System;
using System.Windows.Controls;
using GnssSpectraData;
using DorvoTor;

namespace SpectraControls
{
	/// <summary>
	/// Interaction logic for AdditionalInfoControl.xaml
	/// </summary>
	public partial class AdditionalInfoControl : UserControl
	{
		public AdditionalInfoControl()
		{
			this.InitializeComponent();
		}

		internal void SetTitle(string title)
		{
			titleTb.Text = title;
		}

		internal void SetDate(DateTime date)
		{
			statusControl.SetDate(date);
			statusControl.Visibility = System.Windows.Visibility.Visible;
		}

		internal void SetStatus(SpectrumCondition spectrumConditions, Device[] devices)
		{
			try
			{
				// Both bindings are set before the panel is shown; any exception here is
				// swallowed, so the panel keeps its previous contents and visibility.
				statusControl.conditions.DataContext = spectrumConditions;
				statusControl.devices.DataContext = devices;
				
				statusControl.Visibility = System.Windows.Visibility.Visible;
			}
			catch (Exception)
			{
			}

		}

		internal void ClearStatus()
		{
			try
			{
				// Hidden still reserves the panel's layout space, so the surrounding layout does
				// not shift when the status is cleared.
				statusControl.Visibility = System.Windows.Visibility.Hidden;

			}
			catch (Exception)
			{
			}
		}
		internal void InitStat(SpectrumData[] spectrumData)
		{
			statControl.DataContext = spectrumData;
		}
	}
}
