using System.Collections.Generic;

namespace ReceiverControls.ManualConsole
{
    /// <summary>
    /// One word of the command grammar offered by auto-completion: its text and what may follow
    /// it (more PlaceItemContent, or NetFwBase FwPath/FwParameter nodes of the firmware tree).
    /// </summary>
    public class PlaceItemContent
    {
        public PlaceItemContent(string name, IList<object> items)
        {
            Name = name;
            Items = items ?? new List<object>();
        }

        public string Name { get; private set; }

        public IList<object> Items { get; private set; }

        /// <summary>
        /// Text standing between this word and the next one, e.g. ",/" after "print".
        /// </summary>
        public string SepB { get; set; } = string.Empty;

        /// <summary>
        /// Choosing this word sends the command as it stands.
        /// </summary>
        public bool SendOnSelect { get; set; } = true;

        /// <summary>
        /// A parameter below this word is followed by "," and one of its values (the set command).
        /// </summary>
        public bool SetValues { get; set; }
    }
}
