/*
 * Lists receiver vendors; unknown is 0 and the default, and None is an alias with the same value
 * and an empty label.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// The receiver vendor.
    /// </summary>
    public enum Vendor
    {
        [LocalizedEnum("")]
        unknown,

        [LocalizedEnum("JAVADGNSS", NameResourceType = typeof(Resources))]
        JAVADGNSS,

        [LocalizedEnum("TOPCON", NameResourceType = typeof(Resources))]
        TOPCON,

        [LocalizedEnum("")]
        None = unknown
    }
}
