/*
 * Groups RTK engine status records. MuMessage owns an array of RtkEngine structs sized at
 * construction, and IRtkEngine is a read-only view of one record.
 */
namespace DorvoTor
{
    public class MuMessage : TelnerenMessageBin
    {
        public MuMessage(int size, string header, byte cs) : base(header, cs)
        {
            // Entries start zeroed. Because RtkEngine is a struct, assigning through RtkEngines[i]
            // updates the array, while a local copy of an element does not.
            RtkEngines = new RtkEngine[size];
        }

        public RtkEngine[] RtkEngines { get; set; }
    }

    // ReSharper disable once InconsistentNaming
    public interface IRtkEngine
    {
        byte Valid { get; }
        byte Status { get; }
        byte NgGps { get; }
        byte NGlo { get; }
        byte NGal { get; }
        byte NQzss { get;}
        uint EpochsSinceReset { get; }
        uint NWeight { get; }
        float Progress { get; }
        float Rms { get; }
        byte ResetReason { get;}
        byte NSbas { get;}
        byte NBds { get; }
        byte NIrnss { get; }
    }

    public struct RtkEngine : IRtkEngine
    {
        public byte Valid { get; set;}
        public byte Status { get; set;}
        public byte NgGps { get; set;}
        public byte NGlo { get; set;}
        public byte NGal { get; set;}
        public byte NQzss { get; set; }
        public uint EpochsSinceReset { get; set; }
        public uint NWeight { get; set; }
        public float Progress { get; set; }
        public float Rms { get; set; }
        public byte ResetReason { get; set; }
        public byte NSbas { get; set; }
        public byte NBds { get; set; }
        public byte NIrnss { get; set; }

        /// <summary>
        /// Byte counts are summed as int, so totals above 255 do not wrap; for example, 200 in
        /// NgGps plus 100 in NGlo gives 300.
        /// </summary>
        public int AllSats => NgGps + NGlo + NGal + NQzss + NSbas + NBds + NIrnss;
    }
}
