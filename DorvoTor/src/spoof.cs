namespace DorvoTor
{
  using System;
  using System.ComponentModel;

  /// <summary> Generic Spoof Slot Flags </summary>
  [Flags]
  public enum SlotFlags : ushort
  {
    /// <summary>
    /// Bits sit in the upper nibble of a ushort, so they can be tested with a mask and share a word
    /// with other data.
    /// </summary>
    Spoofed = 0x1000,
    Jammed  = 0x2000,
  }

  /// <summary> Generic Spoof Slot indexes </summary>
  public enum SpoofSlotEnum : byte
  {
    /// <summary>
    /// Members take implicit values from zero in declaration order, so inserting or reordering one
    /// shifts every later index.
    /// </summary>
    CA,   // C/A Code (Legacy)
    P1,   // P1 Code
    P2,   // P2 Code
    CL2,  // L2C Code
    L5,   // L5 Code
    L1C,  // L1C Code
  };

  /// <summary> Satsystem Spoof Flags </summary>
  public enum SatSystemSpoofEnum : byte
  {
    /// <summary>
    /// Zero is None here, unlike SatSystem; codes 8 and 9 differ from SatSystem, so casting between
    /// the two enums changes meaning.
    /// </summary>
    [Description("None")] None = 0,
    [Description("GPS")] GPS  = 1,
    [Description("GLONASS")] GLO  = 2,
    [Description("SBAS (WAAS, EGNOS)")] WAAS = 3,
    [Description("GALILEO")] GAL  = 4,
    [Description("QZSS")] QZSS = 5,
    [Description("BeiDou")] BDS  = 6,
    [Description("IRNSS")] IRNSS = 7,
    [Description("OMNI")] OMNI= 8,
    [Description("GLCDMA")] GLCDMA = 9,
  }
}
