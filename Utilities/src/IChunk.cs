namespace Utilities
{
    /// <summary>
    /// Пакет данных.
    /// </summary>
    public interface IChunk<T>
    {
        /// <summary>
        /// Данные пакета
        /// </summary>
        T[] Data { get; set; }
    }
    /// <summary>
    /// Plain holder; Data may be null until it is assigned.
    /// </summary>
    public class Chunk<T> : IChunk<T>
    {
        public T[] Data { get; set; }
    }
}
