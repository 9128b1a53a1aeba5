namespace Gnss
{
    /// <summary>
    /// Block sizes of a session's channel: the read block, the receive buffer and the most command
    /// text written at once (GetReplyAsync packs commands while their text stays below
    /// WriteBlockSize). The defaults suit serial and raw TCP links.
    /// </summary>
    public class ChannelParams
    {
        public int BlockSize { get; set; } = Communication.Constants.DefaultBlockSize;

        public int MaxBuffer { get; set; } = Communication.Constants.DefaultBlockSize;

        public int WriteBlockSize { get; set; } = Communication.Constants.DefaultBlockSize;
    }
}
