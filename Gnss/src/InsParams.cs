/*
 * Holds an INS mode and state as plain strings.
 */
namespace Gnss
{
    public class InsParams
    {
        public string Mode { get; set; }
        public string State { get; set; }
    }
}
