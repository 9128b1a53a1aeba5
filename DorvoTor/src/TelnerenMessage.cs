/*
 * Root of all messages: keeps the header, a Valid flag that stays false until Validate runs, and
 * IsEpoch, which is true unless a subclass overrides it.
 */
namespace DorvoTor
{
    public class TelnerenMessage
    {
        public TelnerenMessage(string header)
        {
            Header = header;
        }

        public string Header { get; private set; }

        /// <summary>
        /// Признак корректности сообщения
        /// </summary>
        public bool Valid { get; private set; }

        /// <summary>
        /// The base version ignores data and accepts.
        /// </summary>
        public virtual bool Validate(byte[] data)
        {
            Valid = true;
            return true;
        }

        public virtual bool IsEpoch => true;
    }
}
