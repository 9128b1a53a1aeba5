/*
 * Declares two enums, for time bases and positioning solution kinds, with each member tagged by a
 * LocalizedEnum attribute that carries its label.
 */
using Utilities;
using LocalResources.Properties;

namespace NetInterfaces {
  public enum BaseTime {
    [LocalizedEnum("GPS")] GPS,
    [LocalizedEnum("UTC_USNO")] UTC_USNO,
    [LocalizedEnum("GLONASS")] GLONASS,
    [LocalizedEnum("UTC_SU")] UTC_SU
  }

  public enum SolutionType {
    /// <summary>
    /// Numbering starts at 1, so a default zero value matches no member.
    /// </summary>
    [LocalizedEnum("Stand Alone")]
    standalone = 1,
    [LocalizedEnum("DGPS (Code diff)")]
    code_diff = 2,
    [LocalizedEnum("RTK float (Phase diff)")]
    rtk_float = 3,
    [LocalizedEnum("RTK fixed (Phase diff)")]
    rtk_fixed = 4,
    [LocalizedEnum("Fixed")]
    fixed_ = 5,
    /// <summary>
    /// Only this member sets NameResourceType, pointing it at Resources.
    /// </summary>
    [LocalizedEnum("Unknown", NameResourceType = typeof(Resources))]
    unknown = 6 };
}
