using System.ComponentModel;
using Gnss.RcParamModels;

namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// A labelled number that remembers whether it was set since IsChanged was cleared.
    /// </summary>
    public class DoubleChangableValue : IChangable, INotifyPropertyChanged
    {
        private double _value;
        private bool _isChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public DoubleChangableValue(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }

        public double Value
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

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
