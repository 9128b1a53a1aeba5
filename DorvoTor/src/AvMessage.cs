namespace DorvoTor
{
    /// <summary>
    /// Angular rates about the three axes in degrees per second.
    /// </summary>
    public class AvMessage : TelnerenMessageBin
    {
        public AvMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// Угловая скорость по оси X, град/с
        /// </summary>
        public float Wx { get; set; }

        /// <summary>
        /// Угловая скорость по оси Y, град/с
        /// </summary>
        public float Wy { get; set; }

        /// <summary>
        /// Угловая скорость по оси Z, град/с
        /// </summary>
        public float Wz { get; set; }
    }
}
