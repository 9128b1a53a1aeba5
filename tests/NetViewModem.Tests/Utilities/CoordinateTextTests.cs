using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class CoordinateTextTests
    {
        [Fact]
        public void GeodeticTextIsWrittenAndReadBack()
        {
            var text = ParseUtils.GeodeticCoordinates("W84", -12.5, 30.51, 123.4567);
            Assert.Equal("{W84,S12d30m0.000000s,E30d30m36.000000s,123.4567}", text);

            Assert.Equal("W84", ParseUtils.ParseGeodeticCoordinateSys(text));
            var values = ParseUtils.GetGeodeticCoordinats(text);
            Assert.Equal(-12.5, values[0], 9);
            Assert.Equal(30.51, values[1], 9);
            Assert.Equal(123.4567, values[2], 9);
        }

        [Fact]
        public void CartesianTextIsParsed()
        {
            var cartesian = ParseUtils.GetCartesianCoordinats(" {W84,+2850000.5,-2200000,5100000} ");

            Assert.Equal("W84", cartesian.EllipsoidString);
            Assert.Equal(2850000.5, cartesian.X);
            Assert.Equal(-2200000.0, cartesian.Y);
            Assert.Equal(5100000.0, cartesian.Z);
        }

        [Theory]
        [InlineData("")]
        [InlineData("W84,N10d0m0s,E10d0m0s,0")]
        [InlineData("{W84,X10d0m0s,E10d0m0s,0}")]
        [InlineData("{W84,N10d0m0s,E10d0m0s}")]
        public void MalformedGeodeticTextIsRefused(string text)
        {
            Assert.Empty(ParseUtils.ParseGeodeticCoordinats(text));
            Assert.Equal(string.Empty, ParseUtils.ParseGeodeticCoordinateSys(text));
        }

        [Fact]
        public void MalformedCartesianTextGivesNoParts()
        {
            Assert.Empty(ParseUtils.ParseCartesian("{W84,1,2}"));

            var cartesian = ParseUtils.GetCartesianCoordinats("{W84,abc,2,3}");
            Assert.Equal(0.0, cartesian.X);
            Assert.Equal(2.0, cartesian.Y);
        }

        [Fact]
        public void DegreesToDmsAndBack()
        {
            Assert.Equal("10°30'36\"N", Coordinates.DDtoDMS(10.51, Coordinates.CoordinateType.Latitude, 6));
            Assert.Equal("0°30'00\"W", Coordinates.DDtoDMS(-0.5, Coordinates.CoordinateType.Longitude, 6));
            // Seconds that round up to 60 carry into the minutes and degrees.
            Assert.Equal("11°00'00\"E", Coordinates.DDtoDMS(10.99999999999, Coordinates.CoordinateType.Longitude, 6));

            var dms = Coordinates.DDtoDMSStruct(-33.25, Coordinates.CoordinateType.Latitude);
            double value;
            Assert.True(Coordinates.DmStoDDStruct(dms, Coordinates.CoordinateType.Latitude, out value));
            Assert.Equal(-33.25, value, 9);
        }

        [Theory]
        [InlineData("-10", "30", "0")]
        [InlineData("10", "x", "0")]
        [InlineData("10", "30", "")]
        public void DmsPartsThatDoNotParseAreRefused(string dd, string mm, string ss)
        {
            var data = new Coordinates.CoordinateStruct { DD = dd, Mm = mm, Ss = ss, Heading = "N" };
            double value;
            Assert.False(Coordinates.DmStoDDStruct(data, Coordinates.CoordinateType.Latitude, out value));
            Assert.Equal(0.0, value);
        }
    }
}
