using System.ComponentModel;

namespace Gnss.Calib
{
    /// <summary>
    /// Holds the baseline process the screen uses now: the plain one, or the one that also sets
    /// the IMU interval; tells bindings when it is replaced.
    /// </summary>
    public class CalibBlSelector : INotifyPropertyChanged
    {
        private CalibBlProcess _calibBl;

        public event PropertyChangedEventHandler PropertyChanged;

        public CalibBlProcess CalibBl
        {
            get { return _calibBl; }
            set
            {
                _calibBl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CalibBl"));
            }
        }
    }
}
