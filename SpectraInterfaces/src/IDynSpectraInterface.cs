namespace SpectraInterfaces
{
    using System.Threading.Tasks;
    using System.Threading.Tasks.Dataflow;

    /// <summary>
    /// интфейс константого набора спектров
    /// </summary>
    public interface IDynSpectraInterface
    {
        /// <summary>
        /// Action для принятия спектров
        /// </summary>
        ITargetBlock<ISpectrumValue[]> SpecAction { get; }

        /// <summary>
        /// метод инициализации для спектров
        /// </summary>
        /// <param name="spectrumParams">
        /// параметры для инициализации.
        /// Могу быть null - при best-е они четко расчитаются после меасure разведки.
        /// </param>
        /// <param name="nAver">
        /// точки усреднения
        /// </param>
        void InitDyn(ISpectrumParams spectrumParams = null, int nAver = 10);

        /// <summary>
        /// метод инициализации. Можно не вызывать - InitDyn вызовет все за него.
        /// </summary>
        /// <param name="spectrumParams">
        /// параметры для инициализации.
        /// Могу быть null - при best-е они четко расчитаются после меасure разведки.
        /// </param>
        void InitParamsDyn(ISpectrumParams spectrumParams);

        /// <summary>
        /// метод, говорящий, что все спектры сняты
        /// </summary>
        /// <returns>
        /// таск
        /// </returns>
        Task Complete();
    }
}
