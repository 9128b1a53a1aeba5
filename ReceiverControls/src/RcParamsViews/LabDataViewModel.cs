using System.Collections.Generic;
using System.ComponentModel;

namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// The laboratory lines of the CGGTTS file header (LAB, REF, COMMENTS), kept in the receiver as
    /// key=value pairs.
    /// </summary>
    public class LabDataViewModel : INotifyPropertyChanged
    {
        private const string KeyLab = "LAB";
        private const string KeyRef = "REF";
        private const string KeyComments = "COMMENTS";

        private string _lab;
        private string _ref;
        private string _comments;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Lab
        {
            get { return _lab; }
            set
            {
                _lab = value;
                RaisePropertyChanged("Lab");
            }
        }

        public string Ref
        {
            get { return _ref; }
            set
            {
                _ref = value;
                RaisePropertyChanged("Ref");
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                RaisePropertyChanged("Comments");
            }
        }

        public Dictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>
            {
                { KeyLab, Lab },
                { KeyRef, Ref },
                { KeyComments, Comments }
            };
        }

        /// <summary>
        /// Takes the lines present in the headers; absent ones keep their value.
        /// </summary>
        public void Update(Dictionary<string, string> headers)
        {
            string value;
            if (headers.TryGetValue(KeyLab, out value))
                Lab = value;
            if (headers.TryGetValue(KeyRef, out value))
                Ref = value;
            if (headers.TryGetValue(KeyComments, out value))
                Comments = value;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
