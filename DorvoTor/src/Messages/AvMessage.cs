/*
 * Binary message with three float components, Wx, Wy and Wz, all zero until set. The header and cs
 * byte go to TelnerenMessageBin.
 */
namespace DorvoTor.Messages
{
    public class AvMessage : TelnerenMessageBin
    {
        public AvMessage(string header, byte cs)
            : base(header, cs)
        {
        }

        public float Wx { get; set; }
        public float Wy { get; set; }
        public float Wz { get; set; }
    }
}
