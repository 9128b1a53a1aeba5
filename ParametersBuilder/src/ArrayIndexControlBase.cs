/*
 * Binds a numeric index control to an editable array control. The array's zero-based Index is
 * shown as a one-based number, and edits, errors and change flags on the index control are passed
 * back to the array.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using NetFwBase;
using Utilities;

namespace ParametersBuilder
{
    internal class ArrayIndexControlBase : ValueEventControlBase
    {
        private readonly ArrayIndexItem _arrayIndexItem;
        private readonly EditableArrayControlBase _arrayControl;

        public ArrayIndexControlBase(EditableArrayControlBase arrayControl, ArrayIndexItem arrayIndexItem)
        {
            _arrayControl = arrayControl;
            _arrayControl.PropertyChanged += IndexPropertyChanged;
            _arrayIndexItem = arrayIndexItem;
        }

        private void IndexPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Index":
                    // One-based display, so Index 0 shows as "1".
                    ControlBase.Value = (_arrayControl.Index + 1).ToString();
                    break;
            }
        }

        public override void OwnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "Value":
                        // Converts back to zero-based, so "1" passes 0. A non-numeric value makes
                        // int.Parse throw, and the catch below logs and swallows the exception.
                        _arrayControl.CheckFreq(int.Parse(ControlBase.Value) - 1, ControlBase.IsChanged);
                        break;
                    case "Error":
                        _arrayControl.Error = ControlBase.Error;
                        break;
                    case "IsChanged":
                        _arrayControl.IsChanged = ControlBase.IsChanged;
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                Logger.TraceError(ex);
            }
        }

        public void SetVisibility()
        {
            if (ControlBase == null) return;
            // Does nothing until ControlBase exists. The item's Visibility flag maps true to
            // Visible and false to Collapsed.
            ControlBase.Visibility = _arrayIndexItem.Visibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
