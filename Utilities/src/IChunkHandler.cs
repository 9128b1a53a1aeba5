namespace Utilities
{
    /// <summary>
    /// Cuts the bytes read from a transport into chunks; null means no complete chunk yet.
    /// </summary>
    public interface IChunkHandler<T>
    {
        IChunk<T> ProcessData(byte[] data);
    }
}
