/*
 * Binary message with two floats, Val and SVal, and no checks or derived values of its own.
 */
namespace DorvoTor.Messages
{
    public class DerivTimeOffsetMessage : TelnerenMessageBin
    {
        public DerivTimeOffsetMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public float Val { get; set; }
        public float SVal { get; set; }

    }
}
