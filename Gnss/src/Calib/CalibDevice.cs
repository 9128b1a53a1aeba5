using System.Collections.Generic;
using System.Linq;

namespace Gnss.Calib
{
    /// <summary>
    /// Calibration results of one sensor as the receiver reports them: CalibParamsRaw is the
    /// reply text ("{m0,...,m5,o0,o1,o2,m,t}"), CalibParams its numbers. The first six numbers
    /// are the matrix, the next three the offsets and the tenth the magnitude.
    /// </summary>
    public abstract class CalibDevice
    {
        public string CalibParamsRaw { get; set; }

        /// <summary>
        /// Numbers of CalibParamsRaw; empty (never null) when there is no text, and a number that
        /// cannot be read counts as 0.
        /// </summary>
        public float[] CalibParams => RcUtils.ListParse(CalibParamsRaw).Select(GreisParamUtilities.ToFloat).ToArray();

        /// <summary>
        /// True when the receiver's last calibration of this sensor passed.
        /// </summary>
        public virtual bool Result { get; set; }

        public virtual float[] MatrixParams => CalibParams.Length >= 6 ? CalibParams.Take(6).ToArray() : null;

        public virtual float[] OffsetsParams => CalibParams.Skip(6).Take(3).ToArray();

        public virtual float MagnitudeParams => CalibParams.Length > 9 ? CalibParams[9] : 0;

        /// <summary>
        /// True once any matrix number differs from 0.
        /// </summary>
        public virtual bool IsMatrixCalculated => MatrixParams != null && MatrixParams.Any(f => f != 0);

        public virtual bool IsCalibrated => Result && IsMatrixCalculated;

        public virtual Dictionary<string, string> ReportParams => new Dictionary<string, string>
        {
            { "result", Result ? "Passed" : "Failed" },
            { "params", CalibParamsRaw ?? string.Empty }
        };
    }
}
