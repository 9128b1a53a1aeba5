/*
 * Judges whether an accelerometer calibration result is acceptable and turns it into a report. The
 * values come from the base CalibDevice arrays. CalibParams supplies magnitude and temperature
 * when it holds 11 values, MatrixParams must hold six values, and OffsetsParams is range-checked
 * against limits in Config.Instance. IsCalibrated and IsStrongCalibrated have the same shape and
 * differ only in which offset range they apply. MatrixCheck chooses between a strict branch and a
 * looser matrix-only branch. ReportParams uses the strong check for its pass or fail text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gnss.Calib
{
    public class CalibAccelDevice : CalibDevice
    {
        /// <summary>
        /// When false, both calibration checks report true without looking at any parameter.
        /// </summary>
        public bool CanCalibrate { get; set; } = true;
        public override float MagnitudeParams
        {
            get
            {
                // Magnitude sits at index 9 of an 11-value parameter set. Any other length yields
                // 0, which fails CheckMagnitude unless MagnitudeMin is at most 0.
                if ( CalibParams.Length == 11 )
                    return CalibParams[9];
                return 0.0f;
            } 
        }

        public float TemperParams
        {
            get
            {
                // With 11 values this is index 10; any other length gives 0.
                if ( CalibParams.Length == 11 )
                    return CalibParams.LastOrDefault();
                return 0.0f;
            }
        }

        /// <summary>
        /// While left at float.Epsilon, the checks take the looser matrix branch. Any other value
        /// set within the assembly switches them to the offset and magnitude branch.
        /// </summary>
        public float MatrixCheck { get; internal set; } = float.Epsilon;
        public override bool IsCalibrated
        {
            get 
            {
                if (!CanCalibrate) return true;

                if (!Result || MatrixParams == null || MatrixParams.Length != 6) return false;

                // Strict branch: matrix entries 1, 2 and 4 must be within float.Epsilon of zero,
                // every offset must lie inside the configured range, and the magnitude must as
                // well.
                if (MatrixCheck != float.Epsilon)
                    return MatrixParamsEqualToZero() && CheckOffsets() && CheckMagnitude();
                else
                    return MatrixParams.All(f => Math.Abs((f - 1.0f))>float.Epsilon) && MatrixParamsGrossThenZero();
            }
        }

        public bool IsStrongCalibrated
        {
            get
            {
                if (!CanCalibrate) return true;

                if (!Result || MatrixParams == null || MatrixParams.Length != 6) return false;

                // Same as IsCalibrated, except the offsets are held to the
                // OffsetStrongMin..OffsetStrongMax range.
                if (MatrixCheck != float.Epsilon)
                    return MatrixParamsEqualToZero() && CheckOffsetsStrong() && CheckMagnitude();
                else
                    return MatrixParams.All(f => Math.Abs((f - 1.0f)) > float.Epsilon) && MatrixParamsGrossThenZero();
            }
        }

        private bool MatrixParamsEqualToZero()
        {
            return Math.Abs(MatrixParams[1]) < float.Epsilon && Math.Abs(MatrixParams[2]) < float.Epsilon && Math.Abs(MatrixParams[4]) < float.Epsilon;
        }

        private bool MatrixParamsGrossThenZero()
        {

            return Math.Abs(MatrixParams[0]) >= float.Epsilon && Math.Abs(MatrixParams[3]) >= float.Epsilon && Math.Abs(MatrixParams[5]) >= float.Epsilon;

        }

        private bool CheckOffsets()
        {
            // Both bounds are inclusive. An empty offset array passes, because All is true when
            // there are no elements.
            return OffsetsParams.All(of => (of>=Config.Instance.OffsetMin && of <= Config.Instance.OffsetMax));
        }

        private bool CheckOffsetsStrong()
        {
            return OffsetsParams.All(of => (of >= Config.Instance.OffsetStrongMin && of <= Config.Instance.OffsetStrongMax));
        }

        private bool CheckMagnitude()
        {
            return MagnitudeParams >= Config.Instance.MagnitudeMin && MagnitudeParams <= Config.Instance.MagnitudeMax;
        }

        public override Dictionary<string, string> ReportParams
        {
            get
            {
                // Matrix and offsets are joined with single spaces; for example, six matrix values
                // 1, 0, 0, 1, 0, 1 become "1 0 0 1 0 1".
                return new Dictionary<string, string>
                {
                    { "result", IsStrongCalibrated ? "Passed" : "Failed" },
                    { "matrix", string.Join(" ", MatrixParams) },
                    { "offsets", string.Join(" ", OffsetsParams) },
                    { "m", MagnitudeParams.ToString() },
                    { "t",  TemperParams.ToString() }
                };
            }
        }
    }
}
