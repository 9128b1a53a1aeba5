using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using SpectraInterfaces;

namespace GnssSpectraData
{
	/// <summary>
	/// The points of one band of a GNSS spectrum capture, saved as JSON (&lt;band&gt;.json).
	/// Raw frequencies are those the receiver reports, in kHz; MinFreq and FreqStep are in MHz.
	/// A band is named by its Bands member name (any case) or, in the old format, by its number.
	/// </summary>
	public class SpectrumData
	{
		public string Band { get; set; }

		[JsonIgnore]
		public string BandToLower => Band?.ToLower(CultureInfo.InvariantCulture);

		/// <summary>
		/// Number of the last point, so a full band holds LastNum + 1 points.
		/// </summary>
		public int LastNum { get; set; }

		public List<SpectrumPoint> SpectrumPoints { get; set; } = new List<SpectrumPoint>();

		/// <summary>
		/// Points of the second sweep of a band that the receiver scans twice.
		/// </summary>
		public List<SpectrumPoint> SpectrumWidePoints { get; set; } = new List<SpectrumPoint>();

		public List<SpectrumPoint> SpectrumAjmPoints { get; set; } = new List<SpectrumPoint>();

		public List<SpectrumPoint> SpectrumChanPoints { get; set; } = new List<SpectrumPoint>();

		public List<SpectrumPoint> SpectrumPointsB { get; set; } = new List<SpectrumPoint>();

		public double MinFreqRaw { get; set; }

		public double FreqStepRaw { get; set; }

		[JsonIgnore]
		public double MinFreq => MinFreqRaw / 1000;

		[JsonIgnore]
		public double FreqStep => FreqStepRaw / 1000;

		/// <summary>
		/// Frequency of the last point, in the receiver's units.
		/// </summary>
		[JsonIgnore]
		public double LastFreqRaw => MinFreqRaw + FreqStepRaw * LastNum;

		[JsonIgnore]
		public bool IsWideBand => SpectrumWidePoints != null && SpectrumWidePoints.Count > 0;

		public bool IsNotEmpty => SpectrumPoints != null && SpectrumPoints.Count > 0;

		public bool NotAvailable { get; set; }

		public bool Ajm { get; set; }

		/// <summary>
		/// Bands of the same capture that lie inside this complex band.
		/// </summary>
		public string[] InnerBands { get; set; }

		/// <summary>
		/// A wide band (W1, W2, W3 and their older W5, W6) that covers several signal bands.
		/// </summary>
		[JsonIgnore]
		public bool IsComplexBand => W1(Band) || W2(Band) || W3(Band);

		public SpectrumStatistic Statistic { get; set; }

		public SpectrumSummary Summary { get; set; }

		/// <summary>
		/// True when the frequency ranges of the two bands overlap.
		/// </summary>
		public bool IsIntersected(SpectrumData other)
		{
			if (other == null)
				return false;

			double lo = Math.Min(MinFreq, MinFreq + FreqStep * LastNum);
			double hi = Math.Max(MinFreq, MinFreq + FreqStep * LastNum);
			double otherLo = Math.Min(other.MinFreq, other.MinFreq + other.FreqStep * other.LastNum);
			double otherHi = Math.Max(other.MinFreq, other.MinFreq + other.FreqStep * other.LastNum);
			return lo <= otherHi && otherLo <= hi;
		}

		public void Clear()
		{
			SpectrumPoints?.Clear();
			SpectrumWidePoints?.Clear();
			SpectrumAjmPoints?.Clear();
			SpectrumChanPoints?.Clear();
			SpectrumPointsB?.Clear();
		}

		/// <summary>
		/// The wide band of the L1 group (GPS L1, GLONASS L1, BeiDou B1).
		/// </summary>
		public static bool W1(string band)
		{
			return Is(band, Bands.W1);
		}

		/// <summary>
		/// The wide band of the L2 group (GPS L2, GLONASS L2, Galileo E6, BeiDou B3).
		/// </summary>
		public static bool W2(string band)
		{
			return Is(band, Bands.W2, Bands.W6);
		}

		/// <summary>
		/// The wide band of the L5 group (GPS L5, Galileo E5, E5B, BeiDou B2, GLONASS L3).
		/// </summary>
		public static bool W3(string band)
		{
			return Is(band, Bands.W3, Bands.W5);
		}

		public static bool InW1Band(string band)
		{
			return Is(band, Bands.GpsL1, Bands.GlnL1, Bands.BeiB1);
		}

		public static bool InW2Band(string band)
		{
			return Is(band, Bands.GpsL2, Bands.GlnL2, Bands.GalE6, Bands.BeiB3);
		}

		public static bool InW3Band(string band)
		{
			return Is(band, Bands.GpsL5, Bands.GalE5B, Bands.GalE5, Bands.BeiB2, Bands.GloL3, Bands.Gal5B);
		}

		/// <summary>
		/// Band name (any case) or band number to its Bands member; Unknown when neither.
		/// </summary>
		internal static Bands ToBand(string band)
		{
			if (string.IsNullOrEmpty(band))
				return Bands.Unknown;

			Bands value;
			if (Enum.TryParse(band.Trim(), true, out value) && Enum.IsDefined(typeof(Bands), value))
				return value;
			return Bands.Unknown;
		}

		private static bool Is(string band, params Bands[] bands)
		{
			return Array.IndexOf(bands, ToBand(band)) >= 0;
		}
	}
}
