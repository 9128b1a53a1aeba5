namespace GnssSpectraData
{
	/// <summary>
	/// Bands of one antenna with their start frequencies and steps (receiver units), index by index.
	/// A band listed twice is scanned twice.
	/// </summary>
	public class AntSpectrumParams
	{
		public string[] Bands { get; set; }

		public double[] MinFreq { get; set; }

		public double[] FreqSteps { get; set; }
	}
}
