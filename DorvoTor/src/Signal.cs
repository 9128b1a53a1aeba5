namespace DorvoTor
{
  using Utilities;

  /// <summary>
  /// Codes run densely from 0x00 to 0x1D; only labelled members carry a LocalizedEnum text, others
  /// fall back to whatever the Utilities code uses.
  /// </summary>
  public enum Signal
  {
    [LocalizedEnum("C/A")] CA = 0x00,
    [LocalizedEnum("CA/L1")] CAL1 = 0x01,
    [LocalizedEnum("CA/L2")] CAL2 = 0x02,
    P1 = 0x03,
    P2 = 0x04,
    L1 = 0x05,

    SAIF = 0x06,
    LEX = 0x07,
    L2C = 0x08,
    L3 = 0x09,
    L5 = 0x0A,
    L1C = 0x0B,

    // <summary>
    // Galileo E1 Signal Code
    // </summary>
    E1 = 0x0C,

    // <summary>
    // Galileo E5 Signal Code
    // </summary>
    E5 = 0x0D,

    // <summary>
    // Galileo E5b Signal Code
    // </summary>
    E5B = 0x0E,

    // <summary>
    // Galileo E6 Signal Code
    // </summary>
    E6 = 0x0F,

    // <summary>
    // Galileo E5a Signal Code
    // </summary>
    E5A = 0x10,

    // <summary>
    // BeiDou B1-1 Signal Code
    // </summary>
    [LocalizedEnum("B1-1")] B11 = 0x11,

    // <summary>
    // BeiDou B1-2 Signal Code
    // </summary>
    [LocalizedEnum("B1-2")] B12 = 0x12,

    // <summary>
    // BeiDou B2(B) Signal Code
    // </summary>
    [LocalizedEnum("B2(B)")] B2 = 0x13,

    // <summary>
    // BeiDou B3 Signal Code
    // </summary>
    B3 = 0x14,

    // <summary>
    // BeiDou B5(a) Signal Code
    // </summary>
    B5A = 0x15,

    // <summary>
    // BeiDou B1C(b) Signal Code
    // </summary>
    B1C = 0x16,


    L1S = 0x17,

    // <summary>
    // ABOC Signal Code (QZS)
    // </summary>
    ABOC = 0x18,

    // <summary>
    // BeiDou B2(a) Signal Code
    // </summary>
    B2A = 0x19,
    /// <summary>
    /// These codes continue the sequence after 0x19; a new signal must take a code after 0x1C and
    /// not reuse NA.
    /// </summary>
    B1 = 0x1A,
    L6 = 0x1B,


    LB = 0x1C,
    /// <summary>
    /// Keep NA as the highest code so range checks against it stay valid.
    /// </summary>
    NA = 0x1D   // Unknown/not available
  }


  /// <summary>
  /// Spoof-detected signal within a concrete satellite
  /// </summary>
  public enum SignalCode
  {
    /// <summary>
    /// These codes are separate from Signal; ca here and CA in Signal share zero but are different
    /// enums.
    /// </summary>
    ca = 0x00,
    p = 0x01,
  }
}
