/*
 * Solution message with three float velocity components and a float vSigma beside the inherited
 * Sol byte.
 */
namespace DorvoTor.Messages
{
    public class GeodeticVelocityMessage : TelnerenMessageSol
    {
        public GeodeticVelocityMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public float LatVel { get; set; }
        public float LonVel { get; set; }
        public float AltVel { get; set; }
        public float vSigma { get; set; }
    }
}
