using SpectraInterfaces;

namespace GnssSpectraData
{
	/// <summary>
	/// Signal summary of a band for one epoch; signal_summary_p holds the P signal of a
	/// two-signal band.
	/// </summary>
	public class SpectrumSummary
	{
		public EpochSignalSummary signal_summary { get; set; }

		public EpochSignalSummary signal_summary_p { get; set; }
	}
}
