using Gnss.Messages;

namespace ReceiverControls.MsgOut
{
    /// <summary>
    /// One message of the catalogue: its format, name as written in an output list, and what it
    /// carries.
    /// </summary>
    public class GreisMessage
    {
        public MessageType Type { get; set; }

        public string Message { get; set; }

        public string Description { get; set; }
    }
}
