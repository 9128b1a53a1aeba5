/*
 * Event data carrying the command text taken from the console input when it is submitted.
 */
using System;

namespace ReceiverControls.ManualConsole
{
    public class CommandSendEventArgs : EventArgs
    {
        public string Command { get; set; }
    }
}
