using System;

namespace DorvoTor.Messages
{
    // (6.0.14) Position and velocity RMS errors message
    public class PositionVelocityRmsErrorsMessage : TelnerenMessageSol
    {
        /// <summary>
        /// The four RMS errors start at 0 here; the NaN default named in their comments is not set
        /// by this class.
        /// </summary>
        public PositionVelocityRmsErrorsMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Horizontal position error [units=m format=%0.1f] default(NaN)]
        public Single HPos { get; set; }

        // Vertical position error [units=m format=%0.1f] default(NaN)]
        public Single VPos { get; set; }

        // Horizontal velocity error [units=m/s format=%0.3f] default(NaN)]
        public Single HVel { get; set; }

        // Vertical velocity error [units=m/s format=%0.3f] default(NaN)]
        public Single VVel { get; set; }
    }
}
