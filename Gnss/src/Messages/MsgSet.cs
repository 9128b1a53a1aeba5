using System.ComponentModel;
using System.Xml.Serialization;
using Utilities;

namespace Gnss.Messages
{
    /// <summary>
    /// A named list of output messages.
    /// </summary>
    [XmlInclude(typeof(EditableOutMsg))]
    public class MsgSet : INotifyPropertyChanged
    {
        private string _name;
        private SmartCollection<OutMsg> _messages = new SmartCollection<OutMsg>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Replaced as a whole when a set is restored from the settings.
        /// </summary>
        public SmartCollection<OutMsg> Messages
        {
            get => _messages;
            set
            {
                _messages = value;
                RaisePropertyChanged(nameof(Messages));
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
