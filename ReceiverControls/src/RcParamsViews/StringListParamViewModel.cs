namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// A text parameter chosen from a list of values (e.g. the antenna types).
    /// </summary>
    public class StringListParamViewModel : RcParamViewModel
    {
        private string[] _availValues = new string[0];

        public StringListParamViewModel(string par, string label)
            : base(par, label)
        {
        }

        public string[] AvailValues
        {
            get { return _availValues; }
            set
            {
                _availValues = value;
                RaisePropertyChanged("AvailValues");
            }
        }
    }
}
