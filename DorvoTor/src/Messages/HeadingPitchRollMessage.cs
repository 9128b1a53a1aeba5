/*
 * Holds float Heading, Pitch and Roll. It derives from TelnerenMessageBin directly, so unlike
 * HeadingPitchMessage it has no Sol byte.
 */
namespace DorvoTor.Messages
{
    public class HeadingPitchRollMessage : TelnerenMessageBin
    {
        public HeadingPitchRollMessage(string header, byte cs)
            : base(header, cs)
        {
        }
        public float Heading { get; set; }
        public float Pitch { get; set; }
        public float Roll { get; set; }
    }
}
