using Utilities;

namespace DorvoTor
{
    /// <summary>
    /// Geodetic position in decimal degrees; Lat and Lon are formatted again on every read.
    /// </summary>
    public class GeodeticPositionMessage : TelnerenMessageSol
    {
        public GeodeticPositionMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// Широта как double, ° (WGS84)
        /// </summary>
        public double DecLatDouble { get; set; }

        /// <summary>
        /// Долгота как double, ° (WGS84)
        /// </summary>
        public double DecLonDouble { get; set; }
        
        public double Alt { get; set; }
        
        /// <summary>
        /// СКО координат в плоскости Pвв XY, м
        /// </summary>
        public float pSigma { get; set; }

        /// <summary>
        /// Широта как DDMMSS.SSSSS (WGS84)
        /// </summary>
        public string Lat => Coordinates.DDtoDMS(DecLatDouble, Coordinates.CoordinateType.Lat, 6); // [+,-,N,S] [DD MM SS.SSSS]

        /// <summary>
        /// Долгота как DDMMSS.SSSSS (WGS84)
        /// </summary>
        public string Lon => Coordinates.DDtoDMS(DecLonDouble, Coordinates.CoordinateType.Lon, 6); // [+,-,E,W] [DD MM SS.SSSS]
    }
}
