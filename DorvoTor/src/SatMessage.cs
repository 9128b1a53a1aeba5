/*
 * Generic base for per-satellite messages carrying one value of type T per ValArray entry.
 */
namespace DorvoTor
{
    public class SatMessage<T> : TelnerenMessageBin
    {
        public SatMessage(string header, byte cs) : base(header, cs) { }

        public T[] ValArray { get; set; }
    }
}
