/*
 * Binary message holding an array of RtkEngine records whose size is fixed at construction.
 */
namespace DorvoTor.Messages
{
    public class MuMessage : TelnerenMessageBin
    {
        public MuMessage(int size, string header, byte cs)
            : base(header, cs)
        {
            // Only the array is created here; its entries stay at their default until assigned,
            // and a size of 0 gives an empty array.
            RtkEngines = new RtkEngine[size];
        }

        public RtkEngine[] RtkEngines { get; set; }

    }
}
