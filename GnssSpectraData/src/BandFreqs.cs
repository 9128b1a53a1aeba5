namespace GnssSpectraData
{
	/// <summary>
	/// The receiver's band list of one antenna, with the AJM flag of each band and what the
	/// receiver supports.
	/// </summary>
	public class BandFreqs : AntSpectrumParams
	{
		public bool[] AjmBands { get; set; }

		public bool IsAjmSupported { get; set; }

		public bool IsChanSupported { get; set; }
	}
}
