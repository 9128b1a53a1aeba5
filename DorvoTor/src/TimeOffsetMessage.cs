namespace DorvoTor
{
    /// <summary>
    /// Clock offset and its standard deviation, both in seconds.
    /// </summary>
    public class TimeOffsetMessage : TelnerenMessageBin
    {
        public TimeOffsetMessage(string header, byte cs) : base(header, cs) { }


        /// <summary>
        /// Time offset between receiver clock and used time scale, s
        /// </summary>
        public double Val { get; set; }

        /// <summary>
        /// STD of time offset, s
        /// </summary>
        public double SVal { get; set; }
    }
}
