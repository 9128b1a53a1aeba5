namespace SpectraControls
{
	#region Using directives

	using System;
	using System.Threading.Tasks;

	using GnssSpectraControls;

	using GnssSpectraData;

	#endregion

	/// <summary>
	/// The live GNSS spectrum view (AllSpectrumGraphsControl): the plots of every band and
	/// antenna, with the capture's title, date, conditions and devices above them.
	/// </summary>
	public interface ISpectrumDynControl : ISpectrumControl, ISpectrumPlotControl, ISpectrumPlotControlBase
	{
		void InitAdditional(SpectrumCondition conditions, Device[] devices, DateTime date, string title = "GNSS spectrum");

		void SetDate(DateTime date);

		void SetNotEmpty(string band, bool isNotEmpty);

		void SetPath(string band, string path);

		Task UpdateBandAsync(string band);
	}
}
