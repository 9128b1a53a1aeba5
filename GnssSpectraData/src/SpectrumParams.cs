using System;
using System.Collections.Generic;
using System.Linq;
using SpectraInterfaces;

namespace GnssSpectraData
{
	/// <summary>
	/// Spectrum parameters of a GNSS receiver: one BandFreqs per antenna.
	/// </summary>
	public class SpectrumParams : ISpectrumParams
	{
		public int LastNum { get; set; }

		public BandFreqs[] BandsFreqs { get; set; } = new BandFreqs[0];

		public bool AjmMode { get; set; }

		public string[] BandsToCollect { get; set; } = new string[0];

		/// <summary>
		/// BandsToCollect without repeats, by rising start frequency of the band (as the first
		/// antenna lists it); bands not listed by the receiver come last in their given order.
		/// </summary>
		public string[] GetOrderedBandsToCollect()
		{
			if (BandsToCollect == null)
				return new string[0];

			return BandsToCollect.Distinct()
				.Select((band, index) => new { band, index, freq = GetMinFreq(band) })
				.OrderBy(b => double.IsNaN(b.freq) ? 1 : 0)
				.ThenBy(b => double.IsNaN(b.freq) ? 0 : b.freq)
				.ThenBy(b => b.index)
				.Select(b => b.band)
				.ToArray();
		}

		private double GetMinFreq(string band)
		{
			foreach (var bandFreqs in BandsFreqs ?? new BandFreqs[0])
			{
				if (bandFreqs?.Bands == null || bandFreqs.MinFreq == null)
					continue;
				int ind = Array.IndexOf(bandFreqs.Bands, band);
				if (ind >= 0 && ind < bandFreqs.MinFreq.Length)
					return bandFreqs.MinFreq[ind];
			}
			return double.NaN;
		}
	}
}
