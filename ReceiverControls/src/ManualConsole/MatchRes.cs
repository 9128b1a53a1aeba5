namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// How the typed text met the command grammar.
    /// </summary>
    public enum MatchRes
    {
        /// <summary>
        /// The text ends exactly on a known word.
        /// </summary>
        Exact,
        /// <summary>
        /// The last word is the beginning of one or more known words.
        /// </summary>
        Partial,
        /// <summary>
        /// The last word begins no known word.
        /// </summary>
        NonExistentPath
    }
}
