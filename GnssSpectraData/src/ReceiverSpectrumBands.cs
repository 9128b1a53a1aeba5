using System;
using System.Linq;

namespace GnssSpectraData
{
	/// <summary>
	/// The index of a capture cached as one &lt;band&gt;.json file per band (info.json, or
	/// multi_info.json with one entry per antenna).
	/// </summary>
	public class ReceiverSpectrumBands
	{
		public SpectrumCondition Conditions { get; set; }

		public DateTime Date { get; set; }

		/// <summary>
		/// Names of the band files, in capture order.
		/// </summary>
		public string[] Bands { get; set; } = new string[0];

		public static ReceiverSpectrumBands Create(ReceiverSpectrum spectrum)
		{
			return new ReceiverSpectrumBands
			{
				Conditions = spectrum.conditions,
				Date = spectrum.date,
				Bands = spectrum.Spectrums == null ? new string[0] : spectrum.Spectrums.Select(s => s.Band).ToArray()
			};
		}

		/// <summary>
		/// One entry per antenna, in the order of AntSpectra.
		/// </summary>
		public static ReceiverSpectrumBands[] CreateMultiAnt(ReceiverSpectrum spectrum)
		{
			if (spectrum.AntSpectra == null)
				return new ReceiverSpectrumBands[0];

			return spectrum.AntSpectra.Select(ant => new ReceiverSpectrumBands
			{
				Conditions = spectrum.conditions,
				Date = spectrum.date,
				Bands = ant == null ? new string[0] : ant.Select(s => s.Band).ToArray()
			}).ToArray();
		}
	}
}
