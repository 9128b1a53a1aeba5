using System.ComponentModel;

namespace ParametersBuilder
{
    /// <summary>
    /// One yes/no item of a list parameter, e.g. one satellite of a satellite mask.
    /// </summary>
    public class BooleanHelper : INotifyPropertyChanged
    {
        private bool _value;
        private bool _enabled = true;
        private Access _access = Access.Rw;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every assignment marks the item changed; IsChanged itself raises nothing, so the owner
        /// sees one notification per assignment.
        /// </summary>
        public bool Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }

        public Access Access
        {
            get { return _access; }
            set
            {
                _access = value;
                RaisePropertyChanged("Access");
            }
        }

        /// <summary>
        /// Satellite number, for lists keyed by satellite.
        /// </summary>
        public int Number { get; set; }

        public bool IsChanged { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Set by the owner before it writes Value, so the owner's handler can tell its own writes
        /// from the user's.
        /// </summary>
        public bool EditedFromCollection { get; set; }
    }
}
