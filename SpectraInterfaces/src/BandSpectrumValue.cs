namespace SpectraInterfaces
{
    /// <summary>
    /// A sweep point of the new spectrum format, tagged with the band, epoch time tag,
    /// antenna and log point it was measured at.
    /// </summary>
    public class BandSpectrumValue : SpectrumValue
    {
        /// <summary>
        /// имя диапазона
        /// </summary>
        public string Band;

        /// <summary>
        /// номер диапазона в списке приемника
        /// </summary>
        public int BandNum;

        public int TimeTag;

        /// <summary>
        /// антенна
        /// </summary>
        public char Ant;

        /// <summary>
        /// точка съема (режим)
        /// </summary>
        public string LogPint;
    }
}
