/*
 * Holds a satellite beam's descriptive data and computes its distance from a given position,
 * storing the result in Distance so PropertyChanged listeners are told of each update.
 */
using Utilities.HelperClasses;

using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace Gnss
{
    public class FugroBeam : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Name { get; set; }

        public string Coverage { get; set; }

        public string Longitude { get; set; }

        public int Frequency { get; set; }

        public string Scrambling { get; set; }

        public int DataRate { get; set; }

        private float _distance;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public float Distance
        {
            get { return _distance; }
            set
            {
                _distance = value;
                RaisePropertyChanged("Distance");
            }
        }

        /// <summary>
        /// Parses Longitude such as "15.5ºW" into -15.5, measures from (lat, lon) to that longitude
        /// at the same latitude, and divides by 1000. If parsing fails, the earlier Distance is
        /// returned unchanged.
        /// </summary>
        public double GetDistance(double lat, double lon)
        {
            string[] s = this.Longitude.Split(new char[] { 'º' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (s != null)
            {
                float flon;
                if (float.TryParse(s.FirstOrDefault(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out flon))
                {
                    {
                        // Without a 'º', the split yields one element, so this comparison sees the
                        // number text and the sign stays positive.
                        if (s.LastOrDefault() == "W")
                        {
                            flon = -flon;
                        }
                        this.Distance = (float)RcUtils.GetDistance(lat, lon, lat, (double)flon) / 1000;
                    }
                }
            }
            return this.Distance;
        }
    }
}
