/*
 * Stores time of day in milliseconds; Time formats it via TimeSpan, so Tod 3723000 gives 01:02:03.
 */
using System;

namespace DorvoTor
{
    public class ReceiverTimeMessage : TelnerenMessageBin
    {
        public ReceiverTimeMessage(string header, byte cs) : base(header, cs) { }
        public uint Tod { get; set; }

        public string Time => TimeSpan.FromMilliseconds(Tod).ToString();
    }
}
