/*
 * Pairs an integer with an Option created anew for each instance.
 */
using Utilities;

namespace NetInterfaces
{
    public class IntOption
    {
        public Option Option { get; set; } = new Option();
        public int  Value { get; set; }
    }
}
