/*
 * Holds one antenna's identifier, radius and measure-point height, each marked [Db]; the three
 * properties match the Id, Radius and MeasurePointHeight columns that the tab_Antennas select
 * queries in Constants read.
 */
using System.Diagnostics.CodeAnalysis;

namespace Utilities
{
    public class Antenna
    {
        [Db]
        public string Id { get; set; }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter",
            Justification = "Reviewed. Suppression is OK here.")]
        [Db]
        public double Radius { get; set; }

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1101:PrefixLocalCallsWithThis",
            Justification = "Reviewed. Suppression is OK here.")]
        [Db]
        public double MeasurePointHeight { get; set; }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification",
            Justification = "Reviewed. Suppression is OK here.")]
        public override string ToString()
        {
            // A list or combo box that shows this object displays only the identifier, and a null
            // Id gives a null string.
            return Id;
        }
    }
}
