namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// Receives lines printed by a script (TCL puts) or replies to show to the user.
    /// </summary>
    public interface IReplyOutput
    {
        void Output(string[] replies);
    }
}
