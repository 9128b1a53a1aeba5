using System;

namespace Utilities
{
    /// <summary>
    /// Conversions between geodetic (latitude, longitude, height) and earth-centred cartesian
    /// coordinates on an ellipsoid given by its semi-major axis a and flattening f. Angles are in
    /// radians, lengths in the units of a.
    /// </summary>
    public static class Transformation
    {
        public static double RadiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Geodetic to cartesian: x = (N + h) cos b cos l, y = (N + h) cos b sin l,
        /// z = (N (1 - e²) + h) sin b, where N is the prime vertical radius.
        /// </summary>
        public static void BLHtoXYZ(double b, double l, double h, out double x, out double y, out double z, double a, double f)
        {
            var e2 = f * (2 - f);
            var sinB = Math.Sin(b);
            var n = a / Math.Sqrt(1 - e2 * sinB * sinB);
            x = (n + h) * Math.Cos(b) * Math.Cos(l);
            y = (n + h) * Math.Cos(b) * Math.Sin(l);
            z = (n * (1 - e2) + h) * sinB;
        }

        /// <summary>
        /// Cartesian to geodetic by fixed-point iteration on the latitude; the height formula
        /// h = p cos b + z sin b - a √(1 - e² sin² b) stays valid at the poles.
        /// </summary>
        public static void XYZtoBLH(double x, double y, double z, out double b, out double l, out double h, double a, double f)
        {
            var e2 = f * (2 - f);
            var p = Math.Sqrt(x * x + y * y);
            l = Math.Atan2(y, x);
            b = Math.Atan2(z, p * (1 - e2));
            for (var i = 0; i < 20; i++)
            {
                var sinB = Math.Sin(b);
                var n = a / Math.Sqrt(1 - e2 * sinB * sinB);
                var next = Math.Atan2(z + e2 * n * sinB, p);
                var done = Math.Abs(next - b) < 1e-15;
                b = next;
                if (done) break;
            }
            var s = Math.Sin(b);
            h = p * Math.Cos(b) + z * s - a * Math.Sqrt(1 - e2 * s * s);
        }

        /// <summary>
        /// Rotation from cartesian offsets to local east, north, up offsets at the point x, y, z:
        /// row 0 is east, row 1 north, row 2 up. It is orthonormal, so its transpose turns local
        /// offsets back into cartesian ones.
        /// </summary>
        public static double[,] dENUdXYZ(double x, double y, double z, double a, double f)
        {
            double b;
            double l;
            double h;
            XYZtoBLH(x, y, z, out b, out l, out h, a, f);
            var sinB = Math.Sin(b);
            var cosB = Math.Cos(b);
            var sinL = Math.Sin(l);
            var cosL = Math.Cos(l);
            return new[,]
            {
                { -sinL, cosL, 0 },
                { -sinB * cosL, -sinB * sinL, cosB },
                { cosB * cosL, cosB * sinL, sinB }
            };
        }
    }
}
