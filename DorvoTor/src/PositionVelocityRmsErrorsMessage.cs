namespace DorvoTor
{
    /// <summary>
    /// Horizontal and vertical error values for position and velocity.
    /// </summary>
    public class PositionVelocityRmsErrorsMessage : TelnerenMessageSol
    {
        public PositionVelocityRmsErrorsMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// СКО координат в плоскости Pвв XY, m
        /// </summary>
        public float HPos { get; set; }

        /// <summary>
        /// СКО координат в плоскости Pвв Z, m
        /// </summary>
        public float VPos { get; set; }
        
        /// <summary>
        /// Horizontal component of PVV vXY velocity rms error, m/s
        /// </summary>
        public float HVel { get; set; }

        /// <summary>
        /// Vertical component of PVV vZ velocity rms error, m/s
        /// </summary>
        public float VVel { get; set; }
    }
}
