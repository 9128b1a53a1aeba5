namespace GnssSpectraData
{
	/// <summary>
	/// One entry of stat.json.
	/// </summary>
	public class BandStatistic
	{
		public string Band { get; set; }

		public SpectrumStatistic Statistic { get; set; }

		public SpectrumSummary Summary { get; set; }
	}
}
