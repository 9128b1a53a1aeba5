namespace SpectraInterfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// интерфейс константого набора спектров 
    /// для внешнего использования - инициализация
    /// </summary>
    public interface ISpectrum
    {
        /// <summary>
        /// метод инициализации
        /// </summary>
        /// <param name="spectrumInitParams">
        /// информация
        /// </param>
        /// <returns>
        /// завершился ли метод успехом
        /// </returns>
        Task<bool> Init(SpectrumInitParams spectrumInitParams);

        /// <summary>
        /// метод начала измерений
        /// </summary>
        /// <returns>
        /// завершился ли метод успехом
        /// </returns>
        Task<bool> Collect();

        /// <summary>
        /// метод остановки измерений
        /// </summary>
        /// <returns>
        /// завершился ли метод успехом
        /// </returns>
        Task<bool> Stop();

        /// <summary>
        /// метод запроса статистики
        /// </summary>
        /// <returns>
        /// таск
        /// </returns>
        Task GetStatistic();

        /// <summary>
        /// метод отмены
        /// </summary>
        void Cancel();

        /// <summary>
        /// идут ли измерения
        /// </summary>
        bool IsCollecting { get; }

        /// <summary>
        /// отменено ли все
        /// </summary>
        bool IsCanceled { get; }
    }
}
