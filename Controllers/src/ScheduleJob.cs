using NetInterfaces;

namespace Controllers
{
    /// <summary>
    /// What a real-time logging job writes: the folder, the file period and message interval,
    /// the number of files (0: unlimited), the file prefix, the messages and their timeout, and
    /// whether the files are converted to RINEX.
    /// </summary>
    public class ScheduleJob
    {
        public string Path { get; set; }

        /// <summary>
        /// Length of one file, s.
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Message interval, s.
        /// </summary>
        public double Interval { get; set; }

        public int FileCount { get; set; }

        public string Prefics { get; set; }

        public OutputMessages Messages { get; set; }

        /// <summary>
        /// How long the logger waits for messages, s.
        /// </summary>
        public int MessagesTimeout { get; set; }

        public bool Rinex { get; set; }

        public RinexSettings RinexSettings { get; set; }

        /// <summary>
        /// Seconds of a period choice; Custom has none and gives 0.
        /// </summary>
        public static int PeriodFromPeriodWrap(Periods period)
        {
            switch (period)
            {
                case Periods.Min15:
                    return 15 * 60;
                case Periods.Min30:
                    return 30 * 60;
                case Periods.Hour1:
                    return 60 * 60;
                case Periods.Hours3:
                    return 3 * 60 * 60;
                case Periods.Hours24:
                    return 24 * 60 * 60;
                default:
                    return 0;
            }
        }
    }
}
