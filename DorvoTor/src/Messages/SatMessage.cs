using System;

namespace DorvoTor.Messages
{
    // Message containing measured data from each satellite. Message payload has fixed length 22*Nsat bytes.
    public class SatMessage<T> : TelnerenMessageBin
    {
        /// <summary>
        /// ValArray stays null until the decoder assigns it.
        /// </summary>
        public SatMessage(String header, Byte cs) : base(header, cs)
        {
        }

        /// <summary>
        /// One entry per satellite, in the order received.
        /// </summary>
        public T[] ValArray {get;set;}
    }
}
