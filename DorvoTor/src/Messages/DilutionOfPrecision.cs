/*
 * Solution message holding four float dilution values, HDop, VDop, TDop and EDop, next to the
 * inherited Sol byte.
 */
namespace DorvoTor.Messages
{
    public class DilutionOfPrecision : TelnerenMessageSol
    {
        public DilutionOfPrecision(string header, byte cs)
            : base(header, cs)
        {
        }

        public float HDop { get; set; }
        public float VDop { get; set; }
        public float TDop { get; set; }
        public float EDop { get; set; }
    }
}
