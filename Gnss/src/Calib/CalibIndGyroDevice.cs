using System;
using System.Collections.Generic;
using System.Linq;

namespace Gnss.Calib
{
    /// <summary>
    /// Results of the independent gyro calibration: for each of the three faces (slots 0, 3 and
    /// 6) the mean angular rate of the x, y and z axes (Ww) and their spread (Rms).
    /// </summary>
    public class CalibIndGyroDevice
    {
        /// <summary>
        /// Face to the slot of the axis that points up on it and so turns with the table: face 0
        /// its z (slot 2), face 2 its x (slot 3), face 5 its y (slot 7).
        /// </summary>
        public static Dictionary<short, short> MainAxes { get; } = new Dictionary<short, short>
        {
            { 0, 2 },
            { 2, 3 },
            { 5, 7 }
        };

        /// <summary>
        /// The face the device lies on now.
        /// </summary>
        public short CurrentEdge { get; set; }

        public float[] Ww { get; } = new float[9];

        public float[] Rms { get; } = new float[9];

        /// <summary>
        /// True when the face whose slots start at startIndex has all three means and a spread
        /// that is a number; false for any other start index.
        /// </summary>
        public bool UpdateCalibrated(int startIndex)
        {
            if (startIndex < 0 || startIndex % 3 != 0 || startIndex + 3 > Ww.Length) return false;
            return Ww.Skip(startIndex).Take(3).All(w => Math.Abs(w) > float.Epsilon)
                   && Rms.Skip(startIndex).Take(3).All(r => !float.IsNaN(r) && !float.IsInfinity(r));
        }
    }
}
