/*
 * Pairs a double value with an Option; Description and Checked read and write straight through to
 * that Option, which starts as a new instance, so setting Option to null makes both throw.
 */
namespace Utilities
{
    // ReSharper disable once InconsistentNaming
    public class DoubleOption
    {
        public double Value { get; set; }
        public Option Option { get; set; } = new Option();

        public string Description
        {
            get { return this.Option.Description; }
            set { this.Option.Description = value; }
        }

        public bool Checked
        {
            get { return this.Option.Checked; }
            set { this.Option.Checked = value; }
        }
    }
}
