using System;
using System.ComponentModel;
using Gnss;

namespace Controllers.ViewModels
{
    /// <summary>
    /// The pole tilt of the receiver's last epoch (its pole geodetic message), raising
    /// "TiltInfo" for each new one.
    /// </summary>
    public class TiltInfoViewModel : INotifyPropertyChanged
    {
        private ITilt _tiltInfo;

        /// <summary>
        /// Follows the receiver's epoch stream from now on.
        /// </summary>
        public TiltInfoViewModel(IRcModel model)
        {
            if (model.EpochStream != null)
            {
                model.EpochStream.PropertyChanged += EpochChanged;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ITilt TiltInfo
        {
            get { return _tiltInfo; }
            private set
            {
                _tiltInfo = value;
                RaisePropertyChanged(nameof(TiltInfo));
            }
        }

        /// <summary>
        /// Null until the pole is known.
        /// </summary>
        public TiltParams TiltParams { get; set; }

        /// <summary>
        /// East, north and up of the antenna from the pole tip, m: the tilt distance along its
        /// azimuth, and the height of the tilted pole (0 without TiltParams); null without a tilt.
        /// E.g. a 0.3 m tilt to azimuth 90 on a 2 m pole gives {0.3, 0, 1.977}.
        /// </summary>
        public double[] GetEnu()
        {
            var tilt = TiltInfo;
            if (tilt?.Tilt == null || tilt.Az == null)
            {
                return null;
            }
            double distance = tilt.Tilt.Value;
            var az = tilt.RealAz * Math.PI / 180;
            var height = TiltParams != null && TiltParams.PoleHeight >= distance
                ? Math.Sqrt(TiltParams.PoleHeight * TiltParams.PoleHeight - distance * distance)
                : 0;
            return new[] { distance * Math.Sin(az), distance * Math.Cos(az), height };
        }

        private void EpochChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(EpochStreamer.LastEpoch))
                return;
            var tilt = (sender as EpochStreamer)?.LastEpoch?.CreateTiltInfo();
            if (tilt != null)
            {
                TiltInfo = tilt;
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
