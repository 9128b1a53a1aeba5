namespace DorvoTor
{
    // ReSharper disable once InconsistentNaming
    public class GeodeticVelocityMessage : TelnerenMessageSol
    {
        /// <summary>
        /// Velocity components, with positive values toward north, east and up.
        /// </summary>
        public GeodeticVelocityMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// vLat, м/с (+Nord)
        /// </summary>
        public float LatVel { get; set; }

        /// <summary>
        /// vLon, м/с (+East)
        /// </summary>
        public float LonVel { get; set; }

        /// <summary>
        /// vAlt, м/с (+Up)
        /// </summary>
        public float AltVel { get; set; }

        /// <summary>
        /// Ошибка скорости, м/с
        /// </summary>
        public float vSigma { get; set; }
    }
}
