/*
 * Wraps each incoming byte array, as it is, in a Chunk<byte>, with no parsing or splitting.
 */
namespace Utilities
{
    public class RawChunkHandler : IChunkHandler<byte>
    {
        public IChunk<byte> ProcessData(byte[] data)
        {
            IChunk<byte> chunk = new Chunk<byte>
            {
                Data = data
            };

            return chunk;
        }
    }
}
