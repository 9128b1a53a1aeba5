/*
 * Plain bindable holder for one untyped array element with a label and float bounds, which default
 * to an unlimited range; only writes to Value raise change notification.
 */
using System.ComponentModel;

namespace ParametersBuilder
{
    public class ArrayParValue: IFloatParValue, INotifyPropertyChanged
    {
        private object _value;

        /// <summary>
        /// The bounds start at negative and positive infinity, so any float is in range until they
        /// are set.
        /// </summary>
        public float Min { get; set; } = float.NegativeInfinity;
        public float Max { get; set; } = float.PositiveInfinity;

        public ArrayParValue()
        {
            System.Diagnostics.Debug.WriteLine("constr");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public string Label { get; set; }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

    }

}
