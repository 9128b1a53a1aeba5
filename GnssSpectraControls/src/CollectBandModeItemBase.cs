/*
 * A bindable entry for one collection mode, with the mode value, a supported flag and an Enabled
 * flag that starts false and notifies listeners when set.
 */
using SpectraInterfaces;

namespace GnssSpectraControls
{
    public class CollectBandModeItemBase : System.ComponentModel.INotifyPropertyChanged
    {
        bool _enabled = false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        public CollectBandMode CollectMode { get; set; }
        /// <summary>
        /// Unlike Enabled, setting this raises no change notification, so bound views will not see
        /// later changes.
        /// </summary>
        public bool IsSupported { get; set; }
        public bool Enabled { get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public char CollectModeChar
        {
            // Takes the first character of CollectMode's string form; an empty string there would
            // throw.
            get { return CollectMode.ToString()[0]; }
        }
    }

}
