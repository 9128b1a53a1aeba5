/*
 * Provides fixed label sets for array controls and a lookup from grid projection code to the
 * labels of its parameters.
 */
using System.Collections.Generic;

namespace ParametersBuilder
{
    public static class ValueArrayHelper
    {
        public static string[] XyzLabels = { "X", "Y", "Z" };

        public static string[] ProjLabels = { "proj", "lat0", "lon0", "scale", "falseN", "falseE" };

        public static string[] Lcc2spLabels = { "LCC2SP", "latFO", "lonFO", "latSP1", "latSP2", "NFO", "EFO" };

        public static string[] OmLabels = { "OM", "latPC", "lonPC", "SIL", "AzIL", "ARSG", "NPC", "EPC" };

        public static string[] HprLabels = { "Heading", "Pitch", "Roll" };
     
        public static string[] RbfLabels = { "Z (yaw)", "X (pitch)", "Y (roll)" };

        public static string[] AbcLabels = { "a", "b", "c", "d", "e" };

        /// <summary>
        /// Shaped as the labelsDict that VolatileValueArrayControl takes, which looks up a value's
        /// first item here. Seven of the nine codes share the same ProjLabels array instance, so
        /// changing one of its elements changes the labels for all seven.
        /// </summary>
        public static Dictionary<string, string[]> GridSpecLabels = new Dictionary<string, string[]>
            {
                    { "TM", ProjLabels },
                    { "TMS", ProjLabels},
                    { "STER", ProjLabels},
                    { "LCC1SP", ProjLabels},
                    { "LCC2SP", Lcc2spLabels },
                    { "LCCW", ProjLabels },
                    { "CS", ProjLabels },
                    { "MC", ProjLabels },{
                    "OM", OmLabels},
            };
    }
}
