namespace SpectraControls
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using C1.WPF.Pdf;

	using GnssSpectraControls;

	using GnssSpectraData;

	using ModemSpectraData;

	using SpectraInterfaces;

	#endregion

	/// <summary>
	/// The radio modem spectrum: the sweep now arriving, with its max and mean traces. The view
	/// model calls it from the collection thread, so the points are kept here and handed to the
	/// chart on the UI thread.
	/// </summary>
	public partial class RadioSpectrumPlot : UserControl, ISpectrumControl, IRadioSpectrumDynControl, ISpectrumPlotControlBase
	{
		private readonly object _sync = new object();

		private List<ModemSpectrum> _points = new List<ModemSpectrum>();

		private ModemSpectrum[] _max = new ModemSpectrum[0];

		private ModemSpectrum[] _mean = new ModemSpectrum[0];

		public RadioSpectrumPlot()
		{
			InitializeComponent();
		}

		#region ISpectrumControl

		/// <summary>
		/// Kept for the view model; a radio sweep is drawn batch by batch.
		/// </summary>
		public int NOut { get; set; }

		/// <summary>
		/// A radio sweep has one trace and no antennas, so mode and antenna change nothing.
		/// </summary>
		public CollectBandMode CollectMode
		{
			set { }
		}

		public char CurAnt
		{
			set { }
		}

		public void SelectBand(string band)
		{
		}

		public void UpdateBand(string band)
		{
		}

		public void ShowPlots(SpectrumInfoBase receiverSpectrums)
		{
			FileLoaded(receiverSpectrums);
		}

		/// <summary>
		/// Band files are GNSS captures; a radio plot has none to show.
		/// </summary>
		public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant)
		{
		}

		/// <summary>
		/// A one-page PDF report: the header over the chart.
		/// </summary>
		public async Task SavePlotsAsync(string path, string header)
		{
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			await Dispatcher.InvokeAsync(() =>
			{
				var pdf = new C1PdfDocument { Landscape = true };
				Rect rect = pdf.PageRectangle;
				rect.Inflate(-36, -72);

				Rect top = pdf.PageRectangle;
				top.Y += 36;
				pdf.DrawString(header ?? string.Empty, new Font("Helvetica", 12, PdfFontStyle.Bold), Colors.MidnightBlue, top,
					new StringFormat { Alignment = HorizontalAlignment.Center });
				pdf.DrawImage(RenderChart(), rect, ContentAlignment.MiddleCenter, Stretch.Uniform);
				pdf.Save(path);
				pdf.Clear();
			});
		}

		/// <summary>
		/// The radio plot has no filtered traces.
		/// </summary>
		public void ApplyFilter(SpectrumMode mode, int resolution)
		{
		}

		public void ClearFilters()
		{
		}

		#endregion

		#region IRadioSpectrumDynControl

		public IEnumerable<ModemSpectrum> SpectrumData
		{
			get
			{
				lock (_sync)
				{
					return _points.ToArray();
				}
			}
		}

		public DateTime StartDate { get; private set; }

		/// <summary>
		/// The frequency axis spans the sweep, MinFreq to MaxFreq; without params it scales to the
		/// points.
		/// </summary>
		public void InitParam(ModemSpectrumParams radioParams)
		{
			Dispatcher.InvokeAsync(() =>
			{
				bool auto = radioParams == null || radioParams.MaxFreq <= radioParams.MinFreq;
				freqAxis.AutoMin = auto;
				freqAxis.AutoMax = auto;
				freqAxis.Min = auto ? double.NaN : radioParams.MinFreq;
				freqAxis.Max = auto ? double.NaN : radioParams.MaxFreq;
			});
		}

		/// <summary>
		/// A new collection: all traces empty, the start date now.
		/// </summary>
		public void InitDyn()
		{
			StartDate = DateTime.UtcNow;
			Clear();
		}

		public void ClearSpectrumPoints()
		{
			lock (_sync)
			{
				_points = new List<ModemSpectrum>();
			}

			Redraw();
		}

		public void AddSpecPoints(ModemSpectrum[] values)
		{
			if (values == null)
				return;

			lock (_sync)
			{
				_points.AddRange(values.Where(v => v != null));
			}

			Redraw();
		}

		public void UpdateMaxMeanPlots(IEnumerable<ModemSpectrum> maxSpectrum, IEnumerable<ModemSpectrum> meanSpectrum)
		{
			lock (_sync)
			{
				_max = maxSpectrum?.ToArray() ?? new ModemSpectrum[0];
				_mean = meanSpectrum?.ToArray() ?? new ModemSpectrum[0];
			}

			Redraw();
		}

		public void ShowMax(bool check)
		{
			Dispatcher.InvokeAsync(() => maxPlot.Visibility = check ? Visibility.Visible : Visibility.Collapsed);
		}

		public void ShowMean(bool check)
		{
			Dispatcher.InvokeAsync(() => meanPlot.Visibility = check ? Visibility.Visible : Visibility.Collapsed);
		}

		/// <summary>
		/// A saved radio spectrum: its sweep, max and mean traces, settings and start date.
		/// </summary>
		public void FileLoaded(SpectrumInfoBase receiverSpectrum)
		{
			var radioSpectrum = receiverSpectrum as ReceiverRadioSpectrum;
			if (radioSpectrum == null)
				return;

			lock (_sync)
			{
				_points = (radioSpectrum.Spectrums ?? new ModemSpectrum[0]).ToList();
				_max = radioSpectrum.MaxSpectrum ?? new ModemSpectrum[0];
				_mean = radioSpectrum.MeanSpectrum ?? new ModemSpectrum[0];
			}

			StartDate = radioSpectrum.date;
			InitParam(radioSpectrum.Settings);
			Redraw();
		}

		#endregion

		#region ISpectrumPlotControlBase

		/// <summary>
		/// The chart as a PNG in folder path, named by header or else by the folder.
		/// </summary>
		public void SavePlots(string path, string header)
		{
			if (string.IsNullOrEmpty(path))
				return;

			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			string name = string.IsNullOrEmpty(header) ? Path.GetFileName(path) : header;
			var png = new PngBitmapEncoder();
			png.Frames.Add(BitmapFrame.Create(RenderChart()));
			using (var stream = new FileStream(Path.Combine(path, name + ".png"), FileMode.Create))
			{
				png.Save(stream);
			}
		}

		public void Clear()
		{
			lock (_sync)
			{
				_points = new List<ModemSpectrum>();
				_max = new ModemSpectrum[0];
				_mean = new ModemSpectrum[0];
			}

			Redraw();
		}

		#endregion

		/// <summary>
		/// Hands copies of the traces to the chart on the UI thread.
		/// </summary>
		private void Redraw()
		{
			ModemSpectrum[] points, max, mean;
			lock (_sync)
			{
				points = _points.ToArray();
				max = _max;
				mean = _mean;
			}

			Dispatcher.InvokeAsync(() =>
			{
				chart.BeginUpdate();
				specPlot.ItemsSource = points;
				maxPlot.ItemsSource = max;
				meanPlot.ItemsSource = mean;
				chart.EndUpdate();
			});
		}

		/// <summary>
		/// The chart laid out at a fixed size, so saved images have the same dimensions whatever
		/// the window size; the on-screen layout is restored afterwards.
		/// </summary>
		private BitmapSource RenderChart()
		{
			var origSize = new Size(chart.ActualWidth, chart.ActualHeight);
			var size = new Size(1180, 780);
			try
			{
				chart.Measure(size);
				chart.Arrange(new Rect(size));
				var bitmap = new RenderTargetBitmap((int)chart.ActualWidth + 20, (int)chart.ActualHeight + 20, 96d, 96d, PixelFormats.Default);
				bitmap.Render(chart);
				return bitmap;
			}
			finally
			{
				chart.Measure(origSize);
				chart.Arrange(new Rect(origSize));
			}
		}
	}
}
