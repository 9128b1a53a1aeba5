namespace Utilities
{
    /// <summary>
    /// Координаты.
    /// </summary>
    public class ENU
    {
        /// <summary>
        /// Север-юг
        /// </summary>
        public double N { get; set; }

        /// <summary>
        /// Восток-запад
        /// </summary>
        public double E { get; set; }

        /// <summary>
        /// Высота
        /// </summary>
        public double U { get; set; }
    }
}
