using System.Text.RegularExpressions;

namespace Communication.Radio
{
    /// <summary>
    /// One modem command: the text sent, the pattern that tells the reply is complete, the text a
    /// good reply contains and how long to wait for it (ms).
    /// </summary>
    public class ModemCommand
    {
        public string Command { get; set; }

        public string AnswerOk { get; set; } = "OK";

        public Regex ValidAnswer { get; set; } = new Regex("(OK|ERROR)\r?\n$");

        public int Timeout { get; set; } = 3000;
    }
}
