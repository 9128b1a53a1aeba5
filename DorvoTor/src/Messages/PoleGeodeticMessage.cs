/*
 * Pole message storing latitude and longitude already in decimal degrees, plus altitude, sigma, a
 * solution time, an Error word, Tilt, Az and St. Derived properties format the angles and expand
 * the Error word.
 */
using DorvoTor.Enums;
using System;
using DorvoTor;
using Utilities;

namespace DorvoTor.Messages
{
    public class PoleGeodeticMessage : TelnerenMessageSol
    {
        public PoleGeodeticMessage(string header, byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Unlike GeodeticPositionMessage, these values are degrees rather than radians, and they
        /// go to DDtoDMS without conversion.
        /// </summary>
        public double DecLatDouble { get; set; }
        public double DecLonDouble { get; set; }
        public double Alt { get; set; }
        public float pSigma { get; set; }
        public UInt32 SolTime { get; set; }
        public UInt16 Error { get; set; }
        public float Tilt { get; set; }
        public float Az { get; set; }
        public UInt16 St { get; set; }

        public string Lat
        {
            get
            {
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

        /// <summary>
        /// Calls GnssMsgDecoder.GetErrorList on every read, so the result always follows the
        /// current Error value.
        /// </summary>
        public error_flags_e[] ErrorList { get { return GnssMsgDecoder.GetErrorList(Error); } }

    }
}
