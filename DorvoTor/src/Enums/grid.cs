/*
 * Grid source codes 0 to 4, with Description text that repeats each number; here value 3 means
 * localization rather than unknown.
 */
using System.ComponentModel;

namespace DorvoTor.Enums
{
    public enum Grid
    {
        [Description("0 - None")]
        None = 0,
        [Description("1 - Predefined")]
        Predefined = 1,
        [Description("2 - User defined")]
        User = 2,
        [Description("3 - Localization")]
        Localization = 3,
        [Description("4 - External source")]
        External = 4,
    }
}
