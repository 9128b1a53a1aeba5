/*
 * Holds a tri-state All flag plus Enabled and Access settings, and notifies listeners on every
 * set, even when the value is unchanged.
 */
using System.ComponentModel;

namespace ParametersBuilder
{
    public class AllBoolValues : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool? _all;
        public bool? All
        {
            get { return _all; }
            set
            {
                _all = value;
                RaisePropertyChanged(nameof(All));
            }
        }

        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaisePropertyChanged(nameof(Enabled));
            }
        }

        private Access _access = Access.Rw;
        public Access Access
        {
            get { return _access; }
            set
            {
                _access = value;
                RaisePropertyChanged(nameof(Access));
            }
        }

        /// <summary>
        /// Raises no notification. The base wrapper sets it just before writing All and clears it
        /// in its own handler, so that one write is not pushed back down to the children.
        /// </summary>
        public bool EditedFromCollection { get; set; }
    }
}
