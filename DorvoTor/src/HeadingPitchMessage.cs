/*
 * Carries a heading and pitch pair in degrees, plus the solution-type byte inherited from
 * TelnerenMessageSol.
 */
namespace DorvoTor
{
    public class HeadingPitchMessage : TelnerenMessageSol
    {
        public HeadingPitchMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// Heading Azimuth, °
        /// </summary>
        public float Heading { get; set; }

        /// <summary>
        /// Pitch -90; +90°
        /// </summary>
        public float Pitch { get; set; }
    }
}
