/*
 * Defines the band modes used for collection and the default parameters for starting spectrum
 * collection. Only PdfPath raises PropertyChanged, so bound views see changes to no other
 * property.
 */
using System.Collections;
using System.ComponentModel;

namespace SpectraInterfaces
{
	public enum CollectBandMode
	{
		[Description("filt")]
		filt,

		[Description("ajm")]
		ajm,

		[Description("chan")]
		chan,

		/// <summary>
		/// These aliases share values with the base members, so Signal and Panorama compare equal
		/// to filt, and Calibration to ajm.
		/// </summary>
		Signal = filt,
		Panorama = filt,
		Ajm = ajm,
		Calibration = ajm,
		Channel = chan
	}
	public class SpectrumInitParams : INotifyPropertyChanged
	{
		public const int MinNAver = 5;
		public int NAver { get; set; } = MinNAver;
		/// <summary>
		/// A new array is built on each read; its smallest entry equals MinNAver.
		/// </summary>
		public IEnumerable NAverRange { get { return new int[] { 5, 10, 20, 30, 50, 100 }; } }
		public SpectrumMode MAver { get; set; } = SpectrumMode.mean;
		public CollectMode Mode { get; set; } = CollectMode.on;
		public int Period { get; set; } = 60;

		public char ModemDriver { get; set; }

		public bool IsLoop { get; set; }

		public bool IsSavePlots { get; set; }


		string _pdfPath;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public string PdfPath
		{
			get
			{
				return _pdfPath;

			}
			set
			{
				_pdfPath = value;
				RaisePropertyChanged("PdfPath");
			}
		}

		public SpectrumInitParams()
		{

		}
	}
}
