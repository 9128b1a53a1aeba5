/*
 * Wraps one RtkEngine record together with a satellite-system table and a rover position in
 * Cartesian form. Status, counts and progress are forwarded unchanged from RtkStatus. GeodeticPos
 * converts RoverPos through Transformation.XYZtoBLH using the ellipsoid in the static Ellipsoid
 * property. That property is shared by every instance and defaults to ELL_WGS_84, so changing it
 * alters GeodeticPos for all of them.
 */
using DorvoTor.Interfaces;
using DorvoTor.Messages;
using Utilities;

namespace DorvoTor
{
    //RTK engine status
    public struct RtkEngineStatus : IRtkEngine
    {
        /// <summary>
        /// Must be set before GeodeticPos is read if RoverPos is not meant for this ellipsoid.
        /// </summary>
        public static Ellipsoid Ellipsoid { get; set; } = Ellipsoid.ELL_WGS_84;

        public RtkEngineStatus(RtkEngine status, byte[,] satSys, CartesianPos roverPos)
        {
            RtkStatus = status;
            SatSys = satSys;
            RoverPos = roverPos;
        }
        public RtkEngine RtkStatus { get; private set; }
        public byte[,] SatSys { get; private set; }
        public CartesianPos RoverPos { get; private set; }
        /// <summary>
        /// Converted again on every read from RoverPos and the current Ellipsoid; nothing is
        /// cached.
        /// </summary>
        public Geodetic GeodeticPos
        {
            get
            {
                double lat, lon, h;
                Transformation.XYZtoBLH(RoverPos.X, RoverPos.Y, RoverPos.Z, out lat, out lon, out h, Ellipsoid.SemiMajorAxis, Ellipsoid.Flattening);
                return new Geodetic(lat, lon, h);
            }
        }
        /// <summary>
        /// Each property from here down returns the matching member of RtkStatus unchanged.
        /// </summary>
        public byte Valid { get { return RtkStatus.Valid; } }
        public byte Status { get { return RtkStatus.Status; } }
        public byte NgGps { get { return RtkStatus.NgGps; } }
        public byte NGlo { get { return RtkStatus.NGlo; } }
        public byte NGal { get { return RtkStatus.NGal; } }
        public byte NQzss { get { return RtkStatus.NQzss; } }
        public uint EpochsSinceReset { get { return RtkStatus.EpochsSinceReset; } }
        public uint NWeight { get { return RtkStatus.NWeight; } }
        public float Progress { get { return RtkStatus.Progress; } }
        public float Rms { get { return RtkStatus.Rms; } }
        public byte ResetReason { get { return RtkStatus.ResetReason; } }
        public byte NSbas { get { return RtkStatus.NSbas; } }
        public byte NBds { get { return RtkStatus.NBds; } }
        public byte NIrnss { get { return RtkStatus.NIrnss; } }
    }
}
