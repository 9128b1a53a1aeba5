using System.ComponentModel;

namespace Gnss.Messages
{
    /// <summary>
    /// An output message with the edits pending on it; PredifinedMessageSet.GetApplyPacket
    /// turns Removed, Added and Edited into remove, create and set commands.
    /// </summary>
    public class EditableOutMsg : OutMsg, INotifyPropertyChanged
    {
        private bool _added;
        private bool _edited;
        private bool _removed;
        private bool _editing;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Added
        {
            get => _added;
            set
            {
                _added = value;
                RaisePropertyChanged(nameof(Added));
            }
        }

        public bool Edited
        {
            get => _edited;
            set
            {
                _edited = value;
                RaisePropertyChanged(nameof(Edited));
            }
        }

        public bool Removed
        {
            get => _removed;
            set
            {
                _removed = value;
                RaisePropertyChanged(nameof(Removed));
            }
        }

        /// <summary>
        /// True while the message's fields are open for editing.
        /// </summary>
        public bool Editing
        {
            get => _editing;
            set
            {
                _editing = value;
                RaisePropertyChanged(nameof(Editing));
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
