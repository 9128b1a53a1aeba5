using System;
using DorvoTor.Enums;

namespace Gnss
    {
    /// <summary>
    /// Tilt info from the receiver
    /// </summary>
    public interface ITilt
        {
        /// <summary>
        /// Gets the latitude.
        /// </summary>
        Double? Lat { get; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        Double? Lon { get; }

        /// <summary>
        /// Gets the latitude in deg.
        /// </summary>
        Double LatDeg { get; }

        /// <summary>
        /// Gets the longitude in deg.
        /// </summary>
        Double LonDeg { get; }

        /// <summary>
        /// Gets the altitude.
        /// </summary>
        Double? Alt { get; }

        /// <summary>
        /// Gets the sigma of horizontal position.
        /// </summary>
        Single? PSigma { get; }

        /// <summary>
        /// Gets the time of data.
        /// </summary>
        UInt32? SolTod { get; }

        /// <summary>
        /// Gets the table of errors.
        /// </summary>
        UInt16? Error { get; }

        /// <summary>
        /// Gets the value of the tilt in m.
        /// </summary>
        Single? Tilt { get; }

        /// <summary>
        /// Gets the direction of the tilt in degrees from north.
        /// </summary>
        Single? Az { get; }

        /// <summary>
        /// Gets the real direction of the tilt in degrees from north, with Az as third coordinate.
        /// </summary>
        Single RealAz { get; }

        /// <summary>
        /// Gets the state of the calibration levels
        /// </summary>
        UInt16? St { get; }

        /// <summary>
        /// Gets the list of the errors.
        /// </summary>
        error_flags_e[] ErrorList { get; }
        }
    }
