namespace SpectraInterfaces
{
    /// <summary>
    /// This is a value type, so assignment copies it and editing a copy leaves the stored point
    /// unchanged.
    /// </summary>
    public struct SpectrumPoint
    {
        /// <summary>
        /// номер точки
        /// для покомпонентных и частотно-временных - от 0 до 256
        /// для многоканального - от 0 до 1201
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// сам спектр в точке 
        /// </summary>
        public double Spec { get; set; }

        /// <summary>
        /// минимальный агц
        /// </summary>
        public double AgcMin { get; set; }

        /// <summary>
        /// максимальный агц
        /// </summary>
        public double AgcMax { get; set; }
    }
}
