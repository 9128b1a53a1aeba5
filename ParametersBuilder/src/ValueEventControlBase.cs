using System.ComponentModel;

namespace ParametersBuilder
{
    /// <summary>
    /// A decorator that reacts to its control's own property changes.
    /// </summary>
    public class ValueEventControlBase : ControlBaseDecorator
    {
        /// <summary>
        /// Call after SetControlBase.
        /// </summary>
        public void SubcribeToValueChanged()
        {
            if (ControlBase == null)
                return;
            ControlBase.PropertyChanged -= OwnPropertyChanged;
            ControlBase.PropertyChanged += OwnPropertyChanged;
        }

        public virtual void OwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
