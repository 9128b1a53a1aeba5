/*
 * Maps solution type codes 0 to 9 to localized display names, running from no solution through
 * standalone, differential and RTK to PPP, then unknown.
 */
using Utilities;

namespace DorvoTor.Enums
{
    public enum SolutionType
    {
        [LocalizedEnumAttribute("No Solution")]
        no_solution = 0,

        [LocalizedEnumAttribute("Stand Alone")]
        standalone = 1,

        [LocalizedEnumAttribute("DGPS (Code diff)")]
        code_diff = 2,

        [LocalizedEnumAttribute("RTK float (Phase diff)")]
        rtk_float = 3,

        [LocalizedEnumAttribute("RTK fixed (Phase diff)")]
        rtk_fixed = 4,

        /// <summary>
        /// The trailing underscore is needed because fixed is a C# keyword.
        /// </summary>
        [LocalizedEnumAttribute("Fixed")]
        fixed_ = 5,

        [LocalizedEnumAttribute("PPP Code")]
        ppp_code = 6,

        [LocalizedEnumAttribute("PPP Float")]
        ppp_float = 7,

        [LocalizedEnumAttribute("PPP Fixed")]
        ppp_fixed = 8,

        /// <summary>
        /// The highest named value is 9; a larger byte cast to this enum gives an unnamed value.
        /// </summary>
        [LocalizedEnumAttribute("Unknown")]
        unknown = 9
    }
}
