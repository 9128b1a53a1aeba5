/*
 * Solution message holding Cartesian X, Y and Z as doubles and a float pSigma, with the Sol byte
 * inherited from TelnerenMessageSol.
 */
namespace DorvoTor.Messages
{
    public class CartesianPositionMessage : TelnerenMessageSol
    {
        public CartesianPositionMessage(string header, byte cs)
            : base(header, cs)
        {
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public float pSigma { get; set; }
    }
}
