/*
 * Adds the Sol byte shared by solution messages, together with its SolutionType view.
 */
using DorvoTor.Enums;

namespace DorvoTor.Messages
{
    public abstract class TelnerenMessageSol : TelnerenMessageBin
    {
        public TelnerenMessageSol(string header, byte cs) : base(header, cs)
        {
        }
        public byte Sol { get; set; }
        /// <summary>
        /// Direct cast of Sol, so codes without a SolutionType member are not rejected.
        /// </summary>
        public SolutionType Solution { get { return (SolutionType)Sol; } }
    }
}
