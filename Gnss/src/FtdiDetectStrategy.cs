namespace Gnss
{
    /// <summary>
    /// Detection through an FTDI adapter driven as a plain serial port: the serial steps, with the
    /// rate left alone since this transport's rate is fixed.
    /// </summary>
    public class FtdiDetectStrategy : SerialDetectStrategy
    {
        public FtdiDetectStrategy(GnssSession session) : base(session)
        {
        }
    }
}
