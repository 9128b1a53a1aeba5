namespace GnssSpectraData
{
	/// <summary>
	/// Receiver conditions saved with a spectrum capture and shown beside the plots.
	/// </summary>
	public class SpectrumCondition
	{
	}
}
