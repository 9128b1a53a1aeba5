namespace GnssSpectraData
{
	/// <summary>
	/// Band data built during a live collection: it also knows which satellite signal list
	/// (EC, E1, E2, E3, E5 - slots 0 to 4) feeds the band's epoch summary.
	/// </summary>
	public class SpectrumDataWrapper : SpectrumData
	{
		public SpectrumDataWrapper(string band)
		{
			Band = band;
		}

		public int TimeTag { get; private set; }

		public string Mode { get; private set; }

		public char Ant { get; private set; }

		/// <summary>
		/// The summary of the previous epoch, kept by CashEpochInfo.
		/// </summary>
		public SpectrumSummary PreviousSummary { get; private set; }

		/// <summary>
		/// Slot of the signal list for a single-signal band: 0 C/A on L1 (also E1, B1),
		/// 1 P on L1, 2 P on L2 (also E6, B3), 3 C/A on L2 (also E5B, B2), 4 L5 (also E5, L3).
		/// </summary>
		public int SlotForBand
		{
			get
			{
				switch (ToBand(Band))
				{
					case Bands.GpsL2:
					case Bands.GlnL2:
					case Bands.GalE6:
					case Bands.BeiB3:
						return 2;
					case Bands.GalE5B:
					case Bands.Gal5B:
					case Bands.BeiB2:
						return 3;
					case Bands.GpsL5:
					case Bands.GalE5:
					case Bands.GloL3:
						return 4;
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// GPS and GLONASS L1 carry both C/A and P signals.
		/// </summary>
		public bool Is2SignalBand
		{
			get
			{
				var band = ToBand(Band);
				return band == Bands.GpsL1 || band == Bands.GlnL1;
			}
		}

		public void SetTimeTag(int timeTag, string mode, char ant)
		{
			TimeTag = timeTag;
			Mode = mode;
			Ant = ant;
		}

		/// <summary>
		/// Keeps the current summary before the next epoch replaces it.
		/// </summary>
		public void CashEpochInfo()
		{
			PreviousSummary = Summary;
		}
	}
}
