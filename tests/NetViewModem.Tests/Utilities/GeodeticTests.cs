using System;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class GeodeticTests
    {
        private static readonly Ellipsoid Wgs84 = Ellipsoid.ELL_WGS_84;

        [Theory]
        [InlineData(55.75, 37.62, 150.0)]
        [InlineData(-33.9, -70.6, 2500.0)]
        [InlineData(89.9999, 10.0, -20.0)]
        [InlineData(0.0, 179.9, 0.0)]
        public void GeodeticToCartesianAndBackKeepsThePoint(double latDeg, double lonDeg, double h)
        {
            double x, y, z, b, l, hh;
            Transformation.BLHtoXYZ(Transformation.DegreesToRadians(latDeg), Transformation.DegreesToRadians(lonDeg), h,
                out x, out y, out z, Wgs84.SemiMajorAxis, Wgs84.Flattening);
            Transformation.XYZtoBLH(x, y, z, out b, out l, out hh, Wgs84.SemiMajorAxis, Wgs84.Flattening);

            Assert.Equal(latDeg, Transformation.RadiansToDegrees(b), 9);
            Assert.Equal(lonDeg, Transformation.RadiansToDegrees(l), 9);
            Assert.Equal(h, hh, 4);
        }

        [Fact]
        public void KnownPointsOnTheEllipsoid()
        {
            double x, y, z;
            Transformation.BLHtoXYZ(0, 0, 0, out x, out y, out z, Wgs84.SemiMajorAxis, Wgs84.Flattening);
            Assert.Equal(6378137.0, x, 4);
            Assert.Equal(0.0, y, 4);
            Assert.Equal(0.0, z, 4);

            // The pole lies at the semi-minor axis.
            Transformation.BLHtoXYZ(Math.PI / 2, 0, 0, out x, out y, out z, Wgs84.SemiMajorAxis, Wgs84.Flattening);
            Assert.Equal(Wgs84.SemiMinorAxis, z, 4);
        }

        [Fact]
        public void OffsetsMoveAGeodeticPointAndDeductingThemMovesItTheOtherWay()
        {
            var start = new Geodetic(0) { BDeg = 45.0, LDeg = 10.0, H = 100.0 };
            var offsets = new ENU { N = 1000.0, E = 500.0, U = 10.0 };

            var moved = GeodeticUtilities.AddOffsetsToGeodetic(start, offsets);
            var opposite = GeodeticUtilities.DeductOffsetsFromGeodetic(start, offsets);

            // 1000 m north at 45 degrees is about 0.009 degree of latitude, 500 m east about 0.0064
            // degree of longitude.
            Assert.InRange(moved.BDeg - start.BDeg, 0.0089, 0.0091);
            Assert.InRange(moved.LDeg - start.LDeg, 0.0063, 0.0064);
            // A straight 1118 m step leaves the curved surface by about d²/2R = 0.1 m.
            Assert.InRange(moved.H, 110.05, 110.15);

            // A mirror image to first order: the degree of longitude shrinks towards the pole.
            Assert.Equal(start.BDeg - (moved.BDeg - start.BDeg), opposite.BDeg, 5);
            Assert.Equal(start.LDeg - (moved.LDeg - start.LDeg), opposite.LDeg, 5);
            Assert.InRange(opposite.H, 90.05, 90.15);
        }

        [Fact]
        public void OffsetsOnAnotherEllipsoidMoveThePointByTheirLengthOnIt()
        {
            var clarke = Ellipsoid.ELL_CLARKE_1866;
            var start = new Geodetic(0) { BDeg = 45.0, LDeg = 10.0, H = 100.0, Ellipsoid = clarke, EllipsoidString = "CLARKE" };
            var offsets = new ENU { N = 1000.0, E = 500.0, U = 10.0 };

            var moved = GeodeticUtilities.AddOffsetsToGeodetic(start, offsets);

            // The moved point is read on its own ellipsoid, as the screens do with it.
            double x0, y0, z0, x1, y1, z1;
            Transformation.BLHtoXYZ(start.BRad, start.LRad, start.H, out x0, out y0, out z0, clarke.SemiMajorAxis, clarke.Flattening);
            Transformation.BLHtoXYZ(moved.BRad, moved.LRad, moved.H, out x1, out y1, out z1, moved.Ellipsoid.SemiMajorAxis, moved.Ellipsoid.Flattening);
            var length = Math.Sqrt(1000.0 * 1000.0 + 500.0 * 500.0 + 10.0 * 10.0);
            Assert.Equal(length, Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0) + (z1 - z0) * (z1 - z0)), 3);
            Assert.Equal("CLARKE", moved.EllipsoidString);
        }

        [Fact]
        public void LocalOffsetsOnTheEquatorMapToTheExpectedAxes()
        {
            // At latitude 0, longitude 0: east is +Y, north is +Z and up is +X.
            var point = new Cartesian { X = 6378137.0, Y = 0, Z = 0 };
            var moved = GeodeticUtilities.AddOffsetsToCartesian(point, new ENU { E = 2, N = 3, U = 5 });

            Assert.Equal(6378142.0, moved.X, 6);
            Assert.Equal(2.0, moved.Y, 6);
            Assert.Equal(3.0, moved.Z, 6);

            float dB, dL, dH;
            GeodeticUtilities.XYZtoBLHOffsets(point.X, point.Y, point.Z, 5f, 2f, 3f, out dB, out dL, out dH, Wgs84);
            Assert.Equal(3f, dB, 4);
            Assert.Equal(2f, dL, 4);
            Assert.Equal(5f, dH, 4);
        }

        [Fact]
        public void TheEnuMatrixIsARotation()
        {
            double x, y, z;
            Transformation.BLHtoXYZ(0.7, -1.2, 300, out x, out y, out z, Wgs84.SemiMajorAxis, Wgs84.Flattening);
            var m = Transformation.dENUdXYZ(x, y, z, Wgs84.SemiMajorAxis, Wgs84.Flattening);

            for (var i = 0; i < 3; i++)
                for (var j = 0; j < 3; j++)
                {
                    var dot = m[i, 0] * m[j, 0] + m[i, 1] * m[j, 1] + m[i, 2] * m[j, 2];
                    Assert.Equal(i == j ? 1.0 : 0.0, dot, 12);
                }
        }
    }
}
