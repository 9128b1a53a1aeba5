using System;
using DorvoTor.Enums;
using DorvoTor.Messages;

namespace Gnss
{
    /// <summary>
    /// Tilt of the pole from a pole geodetic (pg) message.
    /// </summary>
    public class TiltInfo : ITilt
    {
        private readonly PoleGeodeticMessage _message;
        private readonly int _azCorrection;

        /// <summary>
        /// azCorrection (degrees) is added to the message azimuth to give RealAz.
        /// </summary>
        public TiltInfo(PoleGeodeticMessage message, int azCorrection)
        {
            _message = message;
            _azCorrection = azCorrection;
        }

        /// <summary>
        /// Radians; the message holds degrees (LatDeg, LonDeg).
        /// </summary>
        public double? Lat => LatDeg * Math.PI / 180;

        public double? Lon => LonDeg * Math.PI / 180;

        public double LatDeg => _message.DecLatDouble;

        public double LonDeg => _message.DecLonDouble;

        public double? Alt => _message.Alt;

        public float? PSigma => _message.pSigma;

        public uint? SolTod => _message.SolTime;

        public ushort? Error => _message.Error;

        public float? Tilt => _message.Tilt;

        public float? Az => _message.Az;

        /// <summary>
        /// Az plus the correction, brought into [0, 360).
        /// </summary>
        public float RealAz
        {
            get
            {
                var az = (_message.Az + _azCorrection) % 360f;
                return az < 0 ? az + 360f : az;
            }
        }

        public ushort? St => _message.St;

        public error_flags_e[] ErrorList => _message.ErrorList;
    }
}
