/*
 * A geographic point kept both as strings marked [Db] and as two double fields, which feed Point.
 */
using System.Windows;
using Utilities;

namespace NetInterfaces
{
    [DbObject]
    public class GeoPoint
    {
        [Db]
        public string Lat { get; set; }
        [Db]
        public string Lon { get; set; }
        [Db]
        public string Alt { get; set; }

        public Point Point
        {
            // Longitude is X and latitude is Y; Point reads the double fields, not the Lat and Lon
            // strings.
            get { return new Point(LonDouble, LatDouble); }
        }

        public double LatDouble;
        public double LonDouble;
    }
}
