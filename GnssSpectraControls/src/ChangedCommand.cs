/*
 * Holds one shared routed command, created once in the static constructor, that item editors
 * execute to report a changed item.
 */
using System.Windows.Input;

namespace GnssSpectraControls
{
    public class ChangedCommand
    {
        static ChangedCommand()
        {
            ItemChangedCommand = new RoutedCommand("ItemChangedCommand", typeof(DoubleEnabledListBox));
        }

        public static RoutedCommand ItemChangedCommand { get; set; }
    }

}
