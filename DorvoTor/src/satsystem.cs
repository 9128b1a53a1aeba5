/*
 * Numeric satellite system codes, each given a display name through a Description attribute.
 */
namespace DorvoTor
{
  using System.ComponentModel;

  // <summary>
  // Satellite sytem ID codes.
  // </summary>
  public enum SatSystem
  {
    /// <summary>
    /// Numbering starts at 1, so a default SatSystem value of 0 matches no named member.
    /// </summary>
    [Description("GPS")] GPS  = 1,
    [Description("GLONASS")] GLO  = 2,
    [Description("SBAS (WAAS, EGNOS)")] SBAS = 3,
    [Description("GALILEO")] GAL  = 4,
    [Description("QZSS")] QZSS = 5,
    [Description("BeiDou")] BDS  = 6,
    [Description("IRNSS")]  IRNSS = 7,
    [Description("INMARSAT")] LBAND = 8,
    [Description("unknown")] UNKN = 9,
  }
}
