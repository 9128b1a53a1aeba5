/*
 * Pairs a Usi with a Slot number.
 */
namespace Controllers.Spoofing {
	public struct UsiSlot {
		public byte Usi { get; set; }
		public byte Slot { get; set; }
	}
}
