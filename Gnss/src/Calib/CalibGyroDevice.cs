/*
 * Holds gyro calibration results, coefficients K, Offsets and W, and derives whether they were
 * computed and what to report.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gnss.Calib
{
 

    public class CalibGyroDevice : CalibDevice
    {
        public float W { get; set; }
        public float[] K { get; set; }
        public float[] Offsets { get; set; }

        public override float MagnitudeParams
        {
            // Gyro results have no magnitude, so this is always 0.
            get { return 0; }
        }

        public override float[] MatrixParams
        {
            get { return K; }
        }

        public override float[] OffsetsParams
        {
            get { return Offsets; }
        }

        public override bool IsMatrixCalculated
        {
            get
            {
                if (MatrixParams == null) return false;
                // True when any coefficient exceeds 1 by more than float.Epsilon.
                return MatrixParams.Any(f => (f - 1) > float.Epsilon);
            }
        }
        public bool IsOffsetsCalculated
        {
            get
            {
                if (MatrixParams == null || OffsetsParams == null) return false;
                // Requires both arrays and at least one offset above float.Epsilon.
                return OffsetsParams.Any(f => f > float.Epsilon);
            }
        }

        public override Dictionary<string, string> ReportParams
        {
            get {
                // Four entries: Passed or Failed from Result, coefficients and offsets joined by
                // spaces, and W.
                return new Dictionary<string, string>(5)
                {
                    {"result", (Result ? "Passed" : "Failed")},
                    {"coeffs", string.Join(" ", K)},
                    {"offsets", string.Join(" ", OffsetsParams)},
                    {"w", W.ToString()}
                };
            }
        }
    }
}
