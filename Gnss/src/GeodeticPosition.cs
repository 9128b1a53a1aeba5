/*
 * Holds one geodetic point and formats its latitude and longitude as degree-minute-second text. It
 * can be built from a latitude/longitude/height array, a position message or a parameter string,
 * and every route ends in CreateFromValues.
 */
using DorvoTor.Messages;
using System;
using System.Globalization;
using Utilities;

namespace Gnss
{
    public class GeodeticPosition
    {
        public Geodetic Geo { get; set; } = new Geodetic(0);
        public string Lat => Coordinates.DDtoDMS(Geo.BDeg, Coordinates.CoordinateType.Lat, 6);

        public string Lon => Coordinates.DDtoDMS(Geo.LDeg, Coordinates.CoordinateType.Lon, 6);

        public double Alt => Geo.H;

        /// <summary>
        /// Same formatting as Lat and Lon, with 2 instead of 6 as the last argument to DDtoDMS.
        /// </summary>
        public string Lat2 => Coordinates.DDtoDMS(Geo.BDeg, Coordinates.CoordinateType.Lat, 2);

        public string Lon2 => Coordinates.DDtoDMS(Geo.LDeg, Coordinates.CoordinateType.Lon, 2);

        /// <summary>
        /// blh holds latitude, longitude and height in that order; null or fewer than three values
        /// give the default position built on Geodetic(0).
        /// </summary>
        public static GeodeticPosition CreateFromValues(double[] blh, string el = "W84")
        {
            if (blh == null || blh.Length < 3) return new GeodeticPosition();
            return new GeodeticPosition { Geo = new Geodetic(blh[2]) { BDeg = blh[0], LDeg = blh[1], EllipsoidString = el } };
        }

        public static GeodeticPosition CreateFromMessage(GeodeticPositionMessage geodeticPosition)
        {
            // A null message, or any exception while reading it (which is logged), yields the
            // default position instead of propagating.
            try
            {
                if(geodeticPosition == null) return new GeodeticPosition();
                return CreateFromValues(new[] { geodeticPosition.DecLatDouble, geodeticPosition.DecLonDouble, geodeticPosition.Alt }, "W84");
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                return new GeodeticPosition();

            }
        }

        public static GeodeticPosition CreateFromParam(string geodeticValue)
        {
            var blh = ParseUtils.GetGeodeticCoordinats(geodeticValue);
            var el = ParseUtils.ParseGeodeticCoordinateSys(geodeticValue);
            return CreateFromValues(blh, el);
        }

        public override string ToString()
        {
            // Invariant culture keeps the height's decimal separator a dot whatever the machine's
            // locale.
            return string.Format(CultureInfo.InvariantCulture, "W84 {0}, {1}, {2} ", Lat, Lon, Geo.H);
        }
    }
}
