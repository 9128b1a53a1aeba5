/*
 * Holds ECEF positions in an array whose length is fixed by the constructor's size; entries start
 * zeroed.
 */
namespace DorvoTor
{
    public class PuMessage : TelnerenMessageBin
    {
        public PuMessage(int size, string header, byte cs) : base(header, cs)
        {
            RoversPos = new CartesianPos[size];
        }

        public CartesianPos[] RoversPos { get; set; }
    }
}
