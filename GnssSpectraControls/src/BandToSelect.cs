/*
 * Represents one selectable band in a bindable list. It holds a name and index fixed at
 * construction, a checked flag, a filter-only flag and an array of mode items. Setting IsChecked
 * or AvailableModes raises PropertyChanged so bound views refresh. SetChecked recomputes the
 * band's check state from its modes.
 */
using SpectraInterfaces;
using System;
using System.Linq;

namespace GnssSpectraControls
{
    public class BandToSelect : System.ComponentModel.INotifyPropertyChanged
    {
        private CollectBandModeItem[] _availableModes;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local so the null test and the call see the same
            // delegate, even if a subscriber detaches in between.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// Starts true, so a new band counts as selected until something clears it.
        /// </summary>
        private bool _isChecked = true;

        public BandToSelect(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public bool IsFiltOnly { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set 
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }




        public CollectBandModeItem[] AvailableModes
        {
            get { return _availableModes; }
            set
            {
                _availableModes = value;
                RaisePropertyChanged("AvailableModes");
            }
        }



        /// <summary>
        /// Lists that show the object without a template display the band name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        internal void SetChecked()
        {
            // True only if at least one mode is both enabled and checked. For example, one enabled
            // but unchecked mode plus one disabled but checked mode gives false. An empty array
            // gives false, and AvailableModes must be set beforehand.
            IsChecked = AvailableModes.Any(m => m.Enabled && m.IsChecked);
        }
    }
}
