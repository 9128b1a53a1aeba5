using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// A value with a check box and a label, for lists of options bound in the views.
    /// </summary>
    public class TemplateOption<T> : INotifyPropertyChanged
    {
        private bool _checked;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value { get; set; }

        public string Description { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Checked"));
            }
        }
    }
}
