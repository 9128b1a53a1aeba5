/*
 * Root of the message types: keeps the header string, a Valid flag and the IsEpoch default that
 * subclasses override.
 */
namespace DorvoTor.Messages
{
    public class TelnerenMessage
    {
        public TelnerenMessage(string header)
        {
            Header = header;
        }

        public string Header { get; private set; }
        public bool Valid { get; private set; }

        /// <summary>
        /// Ignores data, sets Valid to true and returns true. Valid has a private setter, so only
        /// this class changes it, and it stays false until this runs.
        /// </summary>
        public virtual bool Validate(byte[] data)
        {
            Valid = true;
            return true;
        }

        /// <summary>
        /// True by default; several message types override it to return false.
        /// </summary>
        public virtual bool IsEpoch { get { return true; } }
    }
}
