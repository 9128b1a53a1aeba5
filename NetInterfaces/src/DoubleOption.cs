/*
 * Pairs a double with an Option; Description and Checked read and write that Option, so replacing
 * Option changes both.
 */
namespace NetInterfaces
{
    public class DoubleOption
    {
        public double Value { get; set; }
        public Option Option { get; set; } = new Option();
        public string Description { get { return Option.Description; } set { Option.Description = value; } }
        public bool Checked { get { return Option.Checked; } set { Option.Checked = value; } }
    }
}
