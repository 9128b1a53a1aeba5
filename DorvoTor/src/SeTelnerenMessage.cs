/*
 * Binary message that keeps its payload only as an uninterpreted byte array.
 */
namespace DorvoTor
{
    public class SeTelnerenMessage : TelnerenMessageBin
    {
        public SeTelnerenMessage(string header, byte cs) : base(header, cs) { }

        public byte[] OpaqueData { get; set; }
    }
}
