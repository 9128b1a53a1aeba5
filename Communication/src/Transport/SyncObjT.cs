using System.IO;

namespace Communication.Transport
{
    /// <summary>
    /// State of one overlapped USB read: the stream it runs on and the buffer it fills. Fs is a
    /// field so that it can be passed by ref.
    /// </summary>
    public class SyncObjT
    {
        public FileStream Fs;
        public byte[] Buf;
    }
}
