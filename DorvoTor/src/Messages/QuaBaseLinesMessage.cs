/*
 * Binary message with three baseline float arrays, a Sigma array and one Sol byte per baseline,
 * which Solutions maps to SolutionType.
 */
using DorvoTor.Enums;

namespace DorvoTor.Messages
{
    public class QuaBaseLinesMessage : TelnerenMessageBin
    {
        public QuaBaseLinesMessage(string header, byte cs) : base(header, cs)
        {
        }
        public float[] Bl0 { get; set; }
        public float[] Bl1 { get; set; }
        public float[] Bl2 { get; set; }
        public float[] Sigma { get; set; }
        public byte[] Sol { get; set; }

        /// <summary>
        /// Always returns a new three-entry array. Codes 0, 1 and 2 become no_solution, rtk_float
        /// and rtk_fixed, so Sol {2,1,0} gives rtk_fixed, rtk_float, no_solution. A code above 2
        /// leaves that entry at the enum's zero value. The same happens to every entry when Sol is
        /// null or not three bytes long.
        /// </summary>
        public SolutionType[] Solutions
        {
            get
            {
                var sols = new SolutionType[3];
                if (Sol != null && Sol.Length == 3)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (Sol[i] == 0)
                            sols[i] = SolutionType.no_solution;
                        else if (Sol[i] == 1)
                            sols[i] = SolutionType.rtk_float;
                        else if (Sol[i] == 2)
                            sols[i] = SolutionType.rtk_fixed;
                    }
                }
                return sols;
            }
        }
    }
}
