/*
 * Holds a list of two-dimensional byte tables; the constructor creates it empty and only this
 * class can replace it.
 */
using System.Collections.Generic;

namespace DorvoTor
{
    public class SuMessage : TelnerenMessageBin
    {
        public SuMessage(string header, byte cs) : base(header, cs)
        {
            Rtks = new List<byte[,]>();
        }

        public List<byte[,]> Rtks { get; private set; }
    }
}
