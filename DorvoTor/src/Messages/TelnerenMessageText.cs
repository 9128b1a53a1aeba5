/*
 * Text message base that keeps the header and the cs char array, the array in a private field no
 * other class can reach.
 */
namespace DorvoTor.Messages
{
    public class TelnerenMessageText : TelnerenMessage
    {
        public TelnerenMessageText(string header, char[] cs) : base(header)
        {
            _cs = cs;
        }
        private char[] _cs;
    }
}
