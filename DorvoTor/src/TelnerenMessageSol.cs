/*
 * Base for navigation-solution messages: adds a raw solution-type byte and exposes it cast to
 * SolutionType; a byte with no named member still casts without error.
 */
using NetInterfaces;

namespace DorvoTor
{
    public abstract class TelnerenMessageSol : TelnerenMessageBin
    {
        public TelnerenMessageSol(string header, byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// Тип решения
        /// </summary>
        public byte Sol { get; set; }

        /// <summary>
        /// Тип решения
        /// </summary>
        public SolutionType Solution => (SolutionType)Sol;
    }
}
