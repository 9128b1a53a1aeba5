/*
 * Holds four settable double values for one epoch, with no checks on them.
 */
namespace SpectraInterfaces
{
   public class EpochSignalSummary
    {

        public double sat_count { get; set; }
        public double av_sn_loss { get; set; }
        public double av_sn { get; set; }
        public double av_el { get; set; }

    }
}
