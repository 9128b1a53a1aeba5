/*
 * Adds an Enabled flag, true by default, that raises an "Enabled" notification on every set.
 */
namespace ParametersBuilder
{
    public class ArrayParValueWithEnabling : ArrayParValue
    {
        private bool _enabled = true;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }
    }
}
