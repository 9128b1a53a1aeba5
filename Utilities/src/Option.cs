/*
 * Holds a description text paired with a settable checked flag.
 */
namespace Utilities
{
    public class Option
    {
        public bool Checked { get; set; }
        public string Description { get; set; }
    }
}
