/*
 * Code-behind for an editor of one DoubleOption. Every edit is reported through the shared
 * ItemChangedCommand, and Return commits the typed number. _harm remembers the last option edited,
 * so when the DataContext moves to another option, the previous one is unchecked and reported
 * first.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// Interaction logic for DoubleEnabledControl.xaml
    /// </summary>
    public partial class DoubleEnabledControl
    {
        private DoubleOption _harm;

        public DoubleEnabledControl()
        {
            InitializeComponent();
        }

        private void EnabledChecked(object sender, RoutedEventArgs e)
        {
        }

        private void TextBoxTextChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            var harm = DataContext as DoubleOption;
            if (harm == null)
                return;

            // The control now shows a different option, so the old option is unchecked and
            // announced before the new one.
            if (_harm != null && _harm != harm)
            {
                _harm.Checked = false;
                ChangedCommand.ItemChangedCommand.Execute(_harm, null);
            }
            ChangedCommand.ItemChangedCommand.Execute(harm, null);
            _harm = harm;
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            var harm = DataContext as DoubleOption;
            if (harm == null)
                return;
            // The option is reported unchecked before its value changes, then checked and reported
            // again. Listeners therefore see it leave and come back with its new value, even when
            // the parse fails.
            harm.Checked = false;
            ChangedCommand.ItemChangedCommand.Execute(harm, null);

            var txtB = sender as TextBox;
            if (txtB == null)
                return;
            double d;
            // A failed parse keeps the current value. Only digits and a '.' point parse; signs or
            // grouping are refused.
            if (double.TryParse(txtB.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                harm.Value = d;
            harm.Checked = true;
            ChangedCommand.ItemChangedCommand.Execute(harm, null);
            _harm = harm;
        }
    }

}
