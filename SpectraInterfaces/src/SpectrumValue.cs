namespace SpectraInterfaces
{
    /// <summary>
    /// Spect, MinAgc and MaxAgc are parallel arrays indexed by point number, and nothing here
    /// enforces their length.
    /// </summary>
    public class SpectrumValue : ISpectrumValue
    {
        /// <summary>
        /// номер измерения
        /// </summary>
        public int Num;

        /// <summary>
        /// сам спектр
        /// 8400 значений
        /// </summary>
        public short[] Spect;

        /// <summary>
        /// минимальный агц в каждой точке.
        /// 8400 значений.
        /// </summary>
        public byte[] MinAgc;

        /// <summary>
        /// максимадьный агц.
        /// 8400 значений.
        /// </summary>
        public byte[] MaxAgc;

        public short Count;
    }
}
