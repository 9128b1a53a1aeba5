namespace Utilities
{
	#region Using directives

	using System;

	using DorvoTor.Enums;

	#endregion

	/// <summary>
	/// Signal checks of a spectrum capture. It takes DorvoTor types, so it stands here and not
	/// in the Utilities assembly.
	/// </summary>
	public static class SpectrumUtilities
	{
		/// <summary>
		/// Nominal SN (dB-Hz) of a C/A signal at the zenith; it falls by HorizonDrop toward the
		/// horizon, and a P signal is PCodeDrop lower.
		/// </summary>
		private const double ZenithSn = 50;
		private const double WeakZenithSn = 45;
		private const double HorizonDrop = 15;
		private const double PCodeDrop = 3;

		/// <summary>
		/// Measured SN minus the nominal SN of the signal at that elevation, in dB: negative is a
		/// loss. Example: GPS C/A at 90 degrees with SN 44 gives -6; at 30 degrees with SN 40,
		/// -2.5. Elevations below the horizon count as 0.
		/// </summary>
		public static double GetSnLoss(sbyte el, byte sn, SatSystem sys, SignalCode code)
		{
			double elev = Math.Max(0, Math.Min(90, (int)el));
			double zenith = IsWeak(sys) ? WeakZenithSn : ZenithSn;
			double nominal = zenith - HorizonDrop * (1 - Math.Sin(elev * Math.PI / 180));
			if (code == SignalCode.p)
			{
				nominal -= PCodeDrop;
			}

			return sn - nominal;
		}

		/// <summary>
		/// Signals of geostationary relays (SBAS, L-band) and NavIC reach the ground weaker.
		/// </summary>
		private static bool IsWeak(SatSystem sys)
		{
			return sys == SatSystem.SBAS || sys == SatSystem.LBAND || sys == SatSystem.NavIC;
		}
	}
}
