/*
 * Solution message holding a float Heading and Pitch with the inherited Sol byte.
 */
namespace DorvoTor.Messages
{
    public class HeadingPitchMessage : TelnerenMessageSol
    {
        public HeadingPitchMessage(string header, byte cs)
            : base(header, cs)
        {
        }
        public float Heading { get; set; }
        public float Pitch { get; set; }

    }
}
