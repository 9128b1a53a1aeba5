using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// The position stream in LLA: an epoch of receiver time, geodetic position (PG) and
    /// velocity (VG) on its own wrap channel (5), so it runs beside the full epoch stream.
    /// LastEpoch.GeodeticPosition holds the position.
    /// </summary>
    public class PositionStreamer : EpochStreamer
    {
        public PositionStreamer()
        {
            Em = new IGreisCommand[] { new GreisCommand(GreisCommandType.em, "pos_em", "/wrap/5", "/msg/telneren/{RT,PG,VG,ET}:1") };
            Dm = new IGreisCommand[] { new GreisCommand(GreisCommandType.dm_port, "pos_dm", "", "/wrap/5") };
        }
    }
}
