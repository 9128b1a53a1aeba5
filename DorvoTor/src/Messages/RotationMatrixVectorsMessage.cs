using DorvoTor.Enums;

namespace DorvoTor.Messages
{
    /* (5.1.9) Base vectors and rotation matrix Message. */
    public class RotationMatrixVectorsMessage: TelnerenMessageBin
    {
        public RotationMatrixVectorsMessage(string header, byte cs) : base(header, cs)
        {
        }

        /* GNSS data time [units=ms]. */
        public uint Time { get; set; }

        /* Q00 element of rotation matrix. */
        public float Q00 { get; set; }

        /* Q01 element of rotation matrix. */
        public float Q01 { get; set; }

        /* Q02 element of rotation matrix. */
        public float Q02 { get; set; }

        /* Q12 element of rotation matrix. */
        public float Q12 { get; set; }

        /* Accuracy [units=deg]. */
        public float[] Rms { get; set; }

        public byte[] Sol { get; set; }

        // Solution type [bitmask={No_Solution = 0x2, RTK_Float = 0x3, RTK_Fixed = 0x4} default(NoSolution)]
        public SolutionType[] Solutions
        {
            get
            {
                // Always three entries; any entry not set below stays no_solution, the enum
                // default 0.
                var res = new SolutionType[3];
                // Decodes only when exactly three solution bytes are present; otherwise all three
                // stay no_solution.
                if (this.Sol != null && this.Sol.Length == 3)
                {
                    for (var i = 0; i < 3; i++)
                    {
                        // Maps the wire codes 2, 3, 4 by name rather than by number, since 2 on
                        // the wire means no solution, not code_diff. Other codes fall through
                        // unchanged.
                        switch (this.Sol[i])
                        {
                            case 0x2: res[i] = SolutionType.no_solution; break;
                            case 0x3: res[i] = SolutionType.rtk_float; break;
                            case 0x4: res[i] = SolutionType.rtk_fixed; break;
                        }
                    }
                }
                // Builds a new array on every read, so changing it does not change Sol.
                return res;
            }
        }

        /* Information flags about included data: bit 0 - GNSS data is valid,
         * bit 1 - 0 stand-alone, 1 GNSS INS */
        public byte Flag { get; set; }

        /* NED [0], Front [1, 2] coordinates, and MAXIMUM solution type, [0..2]*/
        public float[] Bl0 { get; set; }

        /// <summary>
        /// Second base vector, in the same layout as Bl0.
        /// </summary>
        public float[] Bl1 { get; set; }

        /// <summary>
        /// Third base vector, in the same layout as Bl0.
        /// </summary>
        public float[] Bl2 { get; set; }
    }
}
