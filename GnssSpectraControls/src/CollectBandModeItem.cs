/*
 * Two mode items share one base: one has a plain checked flag, and one uses null to mean partly
 * checked. Both call RaisePropertyChanged("IsChecked") on every set, even when the value is the
 * same.
 */
using SpectraInterfaces;

namespace GnssSpectraControls
{
    public class CollectBandModeItem : CollectBandModeItemBase
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value; 
                RaisePropertyChanged("IsChecked");
            }
        }
    }

    public class CollectBandThreeStateModeItem : CollectBandModeItemBase
    {
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                 RaisePropertyChanged("IsChecked");
            }
        }
    }

}
