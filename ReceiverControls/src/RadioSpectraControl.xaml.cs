/*
 * Hosts a spectrum view and exposes the folder where radio spectra are kept, under the user's
 * roaming application-data folder. Loading the control runs Init once, guarded by _inited. The
 * force button routes to InitSpectrums, which calls Clear, and FileLoaded sets the protected
 * Cashed flag.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SpectraControls;
using SpectraInterfaces;

namespace ReceiverControls
{
	/// <summary>
	/// Interaction logic for RadioSpectraControl.xaml
	/// </summary>
	public partial class RadioSpectraControl: UserControl
	{
		/// <summary>
		/// Set by Init, so a repeated Loaded event does not run Init again.
		/// </summary>
		private bool _inited;

		#region Properties

		/// <summary>
		/// Recomputed on every read by joining the current user's application-data folder with the
		/// RadioSpecPath constant.
		/// </summary>
		public string SpectrumFolder => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ReceiverControls.Constants.RadioSpecPath);

		#endregion

		#region Constructors

		public RadioSpectraControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Init and Uninit

		public void Init()
		{
			_inited = true;
		}

		private void InitSpectrums()
		{
			Clear();
		}

		private void OnInitializing(object sender, EventArgs eventArgs)
		{
		}

		private void StopSpectrums()
		{
		}

		#endregion

		#region Events

		private void UserControlLoaded(object sender, RoutedEventArgs e)
		{
			// WPF can raise Loaded more than once, for example when the control is taken out of
			// the visual tree and put back, so the flag limits Init to the first time.
			if(!_inited)
			{
				Init();
			}
		}

		private void UserControlUnLoaded(object sender, RoutedEventArgs e)
		{
		}

		private void SpectrumsMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void StopSpectrumsClick(object sender, RoutedEventArgs e)
		{
			StopSpectrums();
		}

		private void ForceSpectrumClick(object sender, RoutedEventArgs e)
		{
			InitSpectrums();
		}

		private void PropertiesClick(object sender, RoutedEventArgs e)
		{
		}

		#endregion

		#region Other Methods

		public void FileLoaded(SpectrumInfoBase receiverSpectrum)
		{
			// Cashed is set whatever spectrum is passed in; the argument is not read here.
			Cashed = true;
		}

		protected bool Cashed { get; set; }

		public string GetSaveToName()
		{
			return string.Empty;
		}

		public void Clear()
		{
		}

		#endregion
	}
}
