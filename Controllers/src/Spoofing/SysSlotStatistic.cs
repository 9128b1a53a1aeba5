/*
 * Holds per-slot counters for one Usi and Slot and derives flags from them. The flag thresholds
 * are a Spoofed count above 1 and a noise mean or deviation of 100 or more.
 */
using DorvoTor;
using DorvoTor.Enums;

namespace Controllers.Spoofing {
	public struct SysSlotStatistic {
		public byte Usi { get; set; }
		public byte Slot { get; set; }
		public short Spoofed { get; set; }
		public short NoiseMean { get; set; }
		public short NoiseDeviation { get; set; }
		public bool IsValid { get; set; }
		public bool IsSpoofed { get { return Spoofed > 1; } }
		public bool IsJammed { get { return IsNoised || IsNoisedDeviation; } }
		public bool IsNoised { get { return NoiseMean >= 100; } }
		public bool IsNoisedDeviation { get { return NoiseDeviation >= 100; } }
		public int Count { get; set; }
		/// <summary>
		/// The default signal is looked up from Usi cast to the enum, plus Slot.
		/// </summary>
		public Signal Signal { get { return SysSignalUtils.GetDefaultSlotSignal( (SatSystemSpoofEnum)Usi, Slot ); } }
		public SatSystemSpoofEnum SatSys { get { return (SatSystemSpoofEnum)Usi; } }
	}
}
