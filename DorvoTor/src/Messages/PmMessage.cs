/*
 * Text message holding a Name and a Val string, built from a header and a cs char array.
 */
namespace DorvoTor.Messages
{
    public class PmMessage : TelnerenMessageText
    {
        public PmMessage(string header, char[] cs) : base(header, cs)
        {
        }


        private char[] Pars { get; set; }
        private char[] Delim = new char[] { ',', '@' };

        public string Name { get; set; }
        /// <summary>
        /// Val can be assigned only by code in the same assembly.
        /// </summary>
        public string Val { get; internal set; }

    }
}
