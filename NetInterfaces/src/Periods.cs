/*
 * Lists the acceptance periods for base connections, each with a LocalizedEnum label key in
 * Resources; values run from Min15 at 0 to Custom at 5 in declaration order.
 */
using LocalResources.Properties;
using Utilities;

namespace NetInterfaces
{
    /// <summary>
    /// Periods of base connections acceptance
    /// </summary>
    public enum Periods
    {
        [LocalizedEnum("Min15", NameResourceType = typeof (Resources))] 
        Min15,
        [LocalizedEnum("Min30", NameResourceType = typeof (Resources))] 
        Min30,
        [LocalizedEnum("Hour1", NameResourceType = typeof (Resources))] 
        Hour1,
        [LocalizedEnum("Hours3", NameResourceType = typeof (Resources))] 
        Hours3,
        [LocalizedEnum("Hours24", NameResourceType = typeof (Resources))] 
        Hours24,
        /// <summary>
        /// Custom is labelled with the Other key, not with a key named after itself.
        /// </summary>
        [LocalizedEnum("Other", NameResourceType = typeof (Resources))] 
        Custom
    }
}
