using System;

namespace Communication.Radio
{
    /// <summary>
    /// Carries the command text for an event; Command is null unless set.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        public string Command { get; set; }
    }
}
