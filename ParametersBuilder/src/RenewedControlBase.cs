using System.ComponentModel;
using NetFwBase;

namespace ParametersBuilder
{
    /// <summary>
    /// A parameter renamed in newer firmware. When the receiver rejects the new path, the control
    /// switches to the obsolete path and asks to be read again there (UseObsolete).
    /// </summary>
    public class RenewedControlBase : ValueEventControlBase
    {
        private readonly RenewedItem _item;
        private ControlBase _obsolete;

        public RenewedControlBase(RenewedItem renewedItem)
        {
            _item = renewedItem;
        }

        /// <summary>
        /// The control of the old path, which is taken off the screen; its choices are used once
        /// the old path is in use.
        /// </summary>
        public void SetObsoleteControl(ControlBase obsolete)
        {
            _obsolete = obsolete;
        }

        /// <summary>
        /// A failed read of the new path (the control disabled or given an error) switches to the
        /// obsolete path; the next reply for the control ends the re-read request.
        /// </summary>
        public override void OwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ControlBase == null || string.IsNullOrEmpty(_item.ObsoletePath))
                return;
            var onNewPath = ControlBase.Name == _item.Path;
            switch (e.PropertyName)
            {
                case "Enabled":
                    if (ControlBase.Enabled)
                        ControlBase.UseObsolete = false;
                    else if (onNewPath)
                        UseObsoletePath();
                    break;
                case "Error":
                    if (onNewPath && !string.IsNullOrEmpty(ControlBase.Error))
                        UseObsoletePath();
                    break;
            }
        }

        private void UseObsoletePath()
        {
            ControlBase.Name = _item.ObsoletePath;
            if (_obsolete?.AvailableValues != null)
                ControlBase.AvailableValues = _obsolete.AvailableValues;
            ControlBase.UseObsolete = true;
        }
    }
}
