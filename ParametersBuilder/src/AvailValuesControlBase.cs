using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NetFwBase;
using NetInterfaces;

namespace ParametersBuilder
{
    /// <summary>
    /// Fills the choices of a control (e.g. the Wi-Fi network name) from the value of a main
    /// control that lists them (e.g. the networks the receiver sees). The choices go to the
    /// item's Values and to the control's Tag, which the access point combo box lists.
    /// </summary>
    public class AvailValuesControlBase : ControlBaseDecorator
    {
        private readonly AvailValuesItem _item;
        private readonly ControlBase _main;

        public AvailValuesControlBase(AvailValuesItem availValuesItem, ControlBase main)
        {
            _item = availValuesItem;
            _main = main;
        }

        public void SetVisibility()
        {
            if (ControlBase == null)
                return;
            ControlBase.Visibility = _item.Visibility ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Follows the main control's value from now on.
        /// </summary>
        public void SubcribeToValueChanged()
        {
            _main.PropertyChanged -= MainPropertyChanged;
            _main.PropertyChanged += MainPropertyChanged;
        }

        private void MainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value" || ControlBase == null)
                return;
            _item.Values = Parse(_main.Value).Select(s => new WifiAccessPoint { Ssid = s }).ToList();
            ControlBase.Tag = _item.Values;
        }

        /// <summary>
        /// Names from a list such as {"net 1","net 2"} or one name per line; quotes and blanks
        /// are dropped.
        /// </summary>
        internal static string[] Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new string[0];
            return value.Replace("{", "").Replace("}", "")
                .Split(new[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim().Trim('"'))
                .Where(s => s.Length > 0)
                .ToArray();
        }
    }
}
