using System.ComponentModel;
using Gnss.Greis;
using Gnss.RcParamModels;

namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// One receiver parameter with a label. Par may hold a placeholder (e.g. "log/%F%/sc/period");
    /// Replace substitutes it into Param, the name actually printed and set, and keeps Par, so it
    /// can be replaced again. Names without a leading '/' lie under /par/.
    /// </summary>
    public class RcParamViewModel : IParamModel, IChangable, INotifyPropertyChanged
    {
        private string _value;
        private string _param;
        private bool _isError;
        private string _errorString;
        private bool _isChanged;
        private bool _isEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public RcParamViewModel(string par, string label)
        {
            Par = par;
            Label = label;
            _param = par;
        }

        public string Par { get; private set; }

        public string Label { get; private set; }

        public string Param
        {
            get { return _param; }
            private set
            {
                _param = value;
                RaisePropertyChanged("Param");
            }
        }

        /// <summary>
        /// Any assignment marks the value changed; callers clear IsChanged after reading the
        /// receiver.
        /// </summary>
        public virtual string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public bool IsError
        {
            get { return _isError; }
            set
            {
                _isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        public string ErrorString
        {
            get { return _errorString; }
            set
            {
                _errorString = value;
                RaisePropertyChanged("ErrorString");
            }
        }

        /// <summary>
        /// The reply comes back under the comment Param, which is how ParamsPacketModel finds it.
        /// </summary>
        public IGreisCommand PrintCommand => new GreisCommand(GreisCommandType.print, Param, FullPath);

        public IGreisCommand SetCommand => new GreisCommand(GreisCommandType.set, Param, FullPath, Value);

        private string FullPath => Param.StartsWith("/") ? Param : "/par/" + Param;

        /// <summary>
        /// Param becomes Par with the placeholder replaced, e.g. ("%F%", "b") gives "log/b/sc/period".
        /// </summary>
        public void Replace(string placeholder, string value)
        {
            Param = Par.Replace(placeholder, value);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
