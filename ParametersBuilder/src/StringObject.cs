using System.ComponentModel;

namespace ParametersBuilder
{
    /// <summary>
    /// One entry of an editable list parameter (EditableArrayControlBase).
    /// </summary>
    public class StringObject : INotifyPropertyChanged
    {
        private string _value;
        private bool _deleted;
        private bool _editing;
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Marked for removal by the entry's delete button.
        /// </summary>
        public bool Deleted
        {
            get { return _deleted; }
            set
            {
                _deleted = value;
                RaisePropertyChanged("Deleted");
            }
        }

        /// <summary>
        /// The entry shows its edit box.
        /// </summary>
        public bool Editing
        {
            get { return _editing; }
            set
            {
                _editing = value;
                RaisePropertyChanged("Editing");
            }
        }

        /// <summary>
        /// The entry is the one the index parameter points at.
        /// </summary>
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
}
