namespace SpectraInterfaces
{
    /// <summary>
    /// Интерфейс для фильтра спектра
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// метод получения фильтра по спектру заданного режима и разрешения
        /// </summary>
        /// <param name="mode">режим спектра - усреднение, max или min</param>
        /// <param name="resolution">разрешение спектра</param>
        void ApplyFilter(SpectrumMode mode, int resolution);

        /// <summary>
        /// Метод удаления фильтра спектра
        /// </summary>
        void ClearFilters();
    }
}
