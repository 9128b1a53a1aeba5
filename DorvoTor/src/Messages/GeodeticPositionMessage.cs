/*
 * Geodetic solution holding latitude and longitude in radians, plus altitude and pSigma. Derived
 * properties turn the angles into decimal degrees and then into strings through
 * Coordinates.DDtoDMS.
 */
using Utilities;

namespace DorvoTor.Messages
{
    public class GeodeticPositionMessage : TelnerenMessageSol
    {
        public GeodeticPositionMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public double LatRad { get; set; }
        public double LonRad { get; set; }
        public double Alt { get; set; }
        public float pSigma { get; set; }      

        /// <summary>
        /// Converts radians to degrees, so a LatRad of π/4 gives 45. The value is recomputed on
        /// every read.
        /// </summary>
        public double DecLatDouble { get { return LatRad / System.Math.PI * 180; } }
        public double DecLonDouble { get { return LonRad / System.Math.PI * 180; } }

        public string Lat
        {
            get
            {
                // Passes the degree value, the latitude type and 6 to DDtoDMS, so the string
                // always follows the current LatRad.
                return Coordinates.DDtoDMS(DecLatDouble, Coordinates.CoordinateType.Latitude, 6);
            }
        }

        public string Lon
        {
            get
            {
                return Coordinates.DDtoDMS(DecLonDouble, Coordinates.CoordinateType.Longitude, 6);
            }
        }
    }
}
