/*
 * Holds geodetic positions in degrees and shifts positions by local east-north-up offsets. Offsets
 * become earth-centred XYZ deltas through the rotation matrix that Transformation.dENUdXYZ
 * evaluates at the point. Geodetic points make a round trip: BLH to XYZ, apply the shift, then XYZ
 * back to BLH with the same ellipsoid. Every result is a new object that keeps the input's
 * ellipsoid, and Geodetic results also keep its EllipsoidString.
 */
namespace Utilities
{
    /// <summary>
    /// Класс геодезических координат.
    /// </summary>
    public class Geodetic:CoordinateSystem
    {
        /// <summary>
        /// Angles are stored in degrees. BRad and LRad convert them on each read, and the
        /// three-argument constructor converts from radians.
        /// </summary>
        public double BDeg { get; set; } // latitude
        public double LDeg { get; set; } // longitude
        public double H { get; set; } // height

        /// <summary>
        /// Latitude and longitude stay at 0 here, and the ellipsoid stays at the base default, WGS
        /// 84.
        /// </summary>
        public Geodetic(double h)
        {
            H = h;
        }
        public Geodetic(double bRad, double lRad, double h)
        {
            this.BDeg = Transformation.RadiansToDegrees(bRad);
            this.LDeg = Transformation.RadiansToDegrees(lRad);
            this.H = h;
        }

        public double BRad { get { return Transformation.DegreesToRadians(BDeg); } }
        public double LRad { get { return Transformation.DegreesToRadians(LDeg); } }
    }

    public static class GeodeticUtilities
    {
        public static string SetGeodeticCoordinates(Geodetic coordinates)
        {
            // Returns whatever ParseUtils builds from the ellipsoid label and the values in
            // degrees.
            string str = ParseUtils.GeodeticCoordinates(coordinates.EllipsoidString, coordinates.BDeg, coordinates.LDeg, coordinates.H);
            return str;
        }

        public static Cartesian AddOffsetsToCartesian(Cartesian coordinates, ENU offsets)
        {
            if (coordinates == null) throw new System.ArgumentNullException("coordinates");
            if (offsets == null) throw new System.ArgumentNullException("offsets");
            double dX;
            double dY;
            double dZ;
            // The rotation is evaluated at the starting point, not at the shifted one.
            ENUtoXYZOffsets(coordinates.X, coordinates.Y, coordinates.Z,  offsets.N, offsets.E, offsets.U, out dX, out dY, out dZ, coordinates.Ellipsoid);
            // The new point keeps the input's ellipsoid.
            return new Cartesian
            {
                X = coordinates.X + dX,
                Y = coordinates.Y + dY,
                Z = coordinates.Z + dZ,
                Ellipsoid = coordinates.Ellipsoid
            };
        }

        public static Cartesian DeductOffsetsFromCartesian(Cartesian coordinates, ENU offsets)
        {
            if (coordinates == null) throw new System.ArgumentNullException("coordinates");
            if (offsets == null) throw new System.ArgumentNullException("offsets");
            double dX;
            double dY;
            double dZ;
            // Same deltas as AddOffsetsToCartesian, subtracted. When applied to an already shifted
            // point, the rotation is taken at that shifted point.
            ENUtoXYZOffsets(coordinates.X, coordinates.Y, coordinates.Z,  offsets.N, offsets.E, offsets.U, out dX, out dY, out dZ, coordinates.Ellipsoid); 
            return new Cartesian
            {
                X = coordinates.X - dX,
                Y = coordinates.Y - dY,
                Z = coordinates.Z - dZ,
                Ellipsoid = coordinates.Ellipsoid
            };
        }

        public static Geodetic AddOffsetsToGeodetic(Geodetic coordinates, ENU offsets)
        {
            if (coordinates == null) throw new System.ArgumentNullException("coordinates");
            if (offsets == null) throw new System.ArgumentNullException("offsets");

            double x; 
            double y;
            double z;
            // Flattening is 1/InverseFlattening, so a sphere defined with infinite inverse
            // flattening enters here with flattening 0. A null Ellipsoid throws
            // NullReferenceException at this line.
            Transformation.BLHtoXYZ(coordinates.BRad, coordinates.LRad, coordinates.H, out x, out y, out z, coordinates.Ellipsoid.SemiMajorAxis, coordinates.Ellipsoid.Flattening);

            // The temporary cartesian gets the input's ellipsoid, so the offset rotation uses the
            // same ellipsoid as the conversions on either side.
            var cC = AddOffsetsToCartesian(new Cartesian { X = x, Y = y, Z = z, Ellipsoid = coordinates.Ellipsoid }, offsets);

            double b;
            double l;
            double h;
            // Converts back with the same semi-major axis and flattening that the forward
            // conversion used.
            Transformation.XYZtoBLH(cC.X, cC.Y, cC.Z, out b, out l, out h, coordinates.Ellipsoid.SemiMajorAxis, coordinates.Ellipsoid.Flattening);
            // The result carries the ellipsoid and EllipsoidString of the input.
            return new Geodetic(b,l,h) { EllipsoidString = coordinates.EllipsoidString, Ellipsoid = coordinates.Ellipsoid };
        }

        public static Geodetic DeductOffsetsFromGeodetic(Geodetic coordinates, ENU offsets)
        {
            if (coordinates == null) throw new System.ArgumentNullException("coordinates");
            if (offsets == null) throw new System.ArgumentNullException("offsets");

            double x;
            double y;
            double z;
            Transformation.BLHtoXYZ(coordinates.BRad, coordinates.LRad, coordinates.H, out x, out y, out z, coordinates.Ellipsoid.SemiMajorAxis, coordinates.Ellipsoid.Flattening);

            // Same round trip as AddOffsetsToGeodetic, except that the deltas are subtracted.
            var cC = DeductOffsetsFromCartesian(new Cartesian { X = x, Y = y, Z = z, Ellipsoid = coordinates.Ellipsoid }, offsets);

            double b;
            double l;
            double h;
            Transformation.XYZtoBLH(cC.X, cC.Y, cC.Z, out b, out l, out h, coordinates.Ellipsoid.SemiMajorAxis, coordinates.Ellipsoid.Flattening);
            return new Geodetic(b, l, h) { EllipsoidString = coordinates.EllipsoidString, Ellipsoid = coordinates.Ellipsoid };
        }

        public static void ENUtoXYZOffsets(double x, double y, double z, double dn, double de, double du, out double dX, out double dY, out double dZ, Ellipsoid el)
        {
            // The matrix rows are east, north and up, as the labels in XYZtoBLHOffsets read them.
            // This method multiplies by the transpose, so each XYZ delta is a column dotted with
            // (de, dn, du). For example, de = 1 and dn = du = 0 give (dX, dY, dZ) = (R[0,0],
            // R[0,1], R[0,2]), which is the east row.
            double[,] rotation = Transformation.dENUdXYZ(x, y, z,
                el.SemiMajorAxis, el.Flattening);
            dX = rotation[0, 0] * de + rotation[1, 0] * dn + rotation[2, 0] * du;
            dY = rotation[0, 1] * de + rotation[1, 1] * dn + rotation[2, 1] * du;
            dZ = rotation[0, 2] * de + rotation[1, 2] * dn + rotation[2, 2] * du;
        }

        public static void XYZtoBLHOffsets(double x, double y, double z, float dx, float dy, float dz,
            out float dB, out float dL, out float dH, Ellipsoid el)
        {
            double[,] rotation = Transformation.dENUdXYZ(x, y, z,
                el.SemiMajorAxis, el.Flattening);
            // Here the matrix itself is applied, and each output is a row dotted with (dx, dy,
            // dz). The inputs and outputs are float, so results are rounded to single precision
            // after the double arithmetic.
            dL = (float)(rotation[0, 0] * dx + rotation[0, 1] * dy + rotation[0, 2] * dz); // East
            dB = (float)(rotation[1, 0] * dx + rotation[1, 1] * dy + rotation[1, 2] * dz); // North
            dH = (float)(rotation[2, 0] * dx + rotation[2, 1] * dy + rotation[2, 2] * dz); // H
        }
    }
}
