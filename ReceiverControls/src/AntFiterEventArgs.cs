using System.Collections.Generic;
using System.Windows;

namespace ReceiverControls
{
    /// <summary>
    /// Antenna filter change: every antenna (by its letter) and whether it is checked.
    /// </summary>
    public class AntFiterEventArgs : RoutedEventArgs
    {
        public AntFiterEventArgs(RoutedEvent routedEvent, IEnumerable<(char Name, bool Checked)> data)
            : base(routedEvent)
        {
            Data = data;
        }

        public IEnumerable<(char Name, bool Checked)> Data { get; }
    }
}
