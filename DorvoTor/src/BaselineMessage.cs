namespace DorvoTor
{
    /// <summary>
    /// Baseline vector components in metres, with a sigma and a time value.
    /// </summary>
    public class BaselineMessage : TelnerenMessageSol
    {
        public BaselineMessage(string header, byte cs) : base(header, cs) { }

        /// <summary>
        /// Baseline X component, m
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Baseline Y component, m
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Baseline Z component, m
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// Kept as float, unlike the double components.
        /// </summary>
        public float Sigma { get; set; }

        public int Time { get; set; }
    }
}
