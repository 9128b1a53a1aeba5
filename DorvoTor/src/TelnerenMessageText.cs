/*
 * Base for text messages; stores the header and a checksum held as characters.
 */
namespace DorvoTor
{
    public class TelnerenMessageText : TelnerenMessage
    {
        public TelnerenMessageText(string header, char[] cs) : base(header)
        {
            _cs = cs;
        }

        private readonly char[] _cs;
    }
}
