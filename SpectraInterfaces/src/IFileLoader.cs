namespace SpectraInterfaces
{
    /// <summary>
    /// интерфейс загрузчика из файла
    /// </summary>
    public interface IFileLoader
    {
        /// <summary>
        /// метод загрузки спектров из файла
        /// </summary>
        /// <param name="filePath"> путь к загружаемому файлу </param>
        /// <returns> ничего не возвращает </returns>
        void LoadFromFile(string filePath);
    }
}
