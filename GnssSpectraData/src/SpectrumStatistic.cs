namespace GnssSpectraData
{
	/// <summary>
	/// Statistic the receiver reports for one band of a capture.
	/// </summary>
	public class SpectrumStatistic
	{
	}
}
