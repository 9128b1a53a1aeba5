namespace SpectraControls
{
	#region Using directives

	using System.Windows;

	using GnssSpectraControls;

	using NetInterfaces;

	#endregion

	/// <summary>
	/// A saved GNSS capture in a window of its own, so its plots can be exported when the
	/// spectrum page is not on screen.
	/// </summary>
	public partial class SpectrumPlotsWindow : Window
	{
		private readonly DynSpectraViewModel _model = new DynSpectraViewModel();

		public SpectrumPlotsWindow()
		{
			InitializeComponent();
			_model.SpecContol = graphs;
		}

		/// <summary>
		/// The plots, for SavePlotsAsync.
		/// </summary>
		public ISpectrumControl SpectrumControl => graphs;

		public void InitAnts(int antCount, bool agcVis, bool isNewSpectrum)
		{
			graphs.InitAnts(antCount, agcVis, isNewSpectrum);
		}

		/// <summary>
		/// Opens a capture (.spm) as the spectrum page does; status may be null.
		/// </summary>
		public void LoadSpectrum(string filePath, IActivityState status)
		{
			_model.Status = status;
			_model.LoadFromFile(filePath);
		}
	}
}
