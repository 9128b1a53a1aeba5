/*
 * Pairs a receiver's UUID with the modem spectra reported for it.
 */
namespace SpectraControls
{
	#region Using directives

	using ModemSpectraData;

	using Utilities;

	#endregion

	#region --- class ModemSpectrumUpdate ---

	public class ModemSpectrumUpdate
	{
		public UUID ReceiverUuid;
		public ModemSpectrum[] Values;
	}
	#endregion
}
