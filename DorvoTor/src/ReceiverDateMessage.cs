using NetInterfaces;

namespace DorvoTor
{
    /// <summary>
    /// Year holds the offset from 2000, so 10 means 2010.
    /// </summary>
    public class ReceiverDateMessage : TelnerenMessageBin
    {
        public ReceiverDateMessage(string header, byte cs) : base(header, cs) { }
        /// <summary>
        /// Year - 2000 [2010 - 2000]
        /// </summary>
        public ushort Year { get; set; }   // [2010 - 2000]

        /// <summary>
        /// Месяц
        /// </summary>
        public byte Month { get; set; }

        /// <summary>
        /// День в мес
        /// </summary>
        public byte Day { get; set; }

        /// <summary>
        /// Тип системы счета времени
        /// </summary>
        public byte Base { get; set; }

        /// <summary>
        /// Тип системы счета времени
        /// </summary>
        public BaseTime BaseTime => (BaseTime)Base;
    }
}
