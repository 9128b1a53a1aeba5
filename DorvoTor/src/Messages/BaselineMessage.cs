/*
 * Solution message carrying double X, Y and Z plus a float Sigma and an int Time. The Sol byte and
 * its SolutionType view come from TelnerenMessageSol.
 */
using DorvoTor;

namespace DorvoTor.Messages
{
    public class BaselineMessage : TelnerenMessageSol
    {
        public BaselineMessage(string header, byte cs)
            : base(header, cs)
        {
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public float Sigma { get; set; }
        public int Time { get; set; }
    }
}
