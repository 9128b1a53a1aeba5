/*
 * ControlBase variant in which every written value, including one from a reply, is marked as
 * changed and will be saved.
 */
using Gnss.Greis;

namespace ParametersBuilder
{
    public class OutControlBase : ControlBase
    {
        public override string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsChanged = true;
                RaisePropertyChanged("Value");
            }
        }
    }

}
