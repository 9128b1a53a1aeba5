/*
 * Text message carrying a name and value pair; Val can be set only inside this assembly.
 */
namespace DorvoTor
{
    public class PmMessage : TelnerenMessageText
    {
        private char[] Delim = { ',', '@' };

        public PmMessage(string header, char[] cs) : base(header, cs) { }

        private char[] Pars { get; set; }

        public string Name { get; set; }

        public string Val { get; internal set; }
    }
}
