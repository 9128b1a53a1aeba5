namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// A place in the typed command: the starting point given to PlaceHolder, or one suggestion it
    /// returns. ToString gives the command text the suggestion completes to.
    /// </summary>
    public class PlaceItem
    {
        /// <param name="content">Grammar word at this place.</param>
        /// <param name="allowPrefix">A %...% prefix may open the text here.</param>
        /// <param name="ignoreCase">Typed words match regardless of letter case.</param>
        public PlaceItem(PlaceItemContent content, bool allowPrefix, bool ignoreCase)
        {
            Content = content;
            AllowPrefix = allowPrefix;
            IgnoreCase = ignoreCase;
            SendOnSelect = content.SendOnSelect;
        }

        internal PlaceItemContent Content { get; private set; }

        internal bool AllowPrefix { get; private set; }

        internal bool IgnoreCase { get; private set; }

        /// <summary>
        /// The whole text typed.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Command text matched before this place.
        /// </summary>
        public string CPath { get; set; }

        /// <summary>
        /// Index of the last character taken into account; -1 for none.
        /// </summary>
        public int CursorPos { get; set; }

        public bool SendOnSelect { get; set; }

        /// <summary>
        /// Command text once this suggestion is chosen.
        /// </summary>
        public string Replace { get; set; }

        public bool IsValue { get; set; }

        public bool IsParameter { get; set; }

        public override string ToString()
        {
            return Replace;
        }
    }
}
