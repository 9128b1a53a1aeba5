/*
 * OEM variant configured at construction as a multi-antenna duo, sending MultiDuoEpoch messages
 * with IMU calibration off.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class DuoGnssReceiver : OemGnssReceiver
    {
        public DuoGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
            IsMultiAnt = true;
            IsDuo = true;
        }

        public override bool CanCalibImu => false;
        public override GreisCommand[] EpochMessages()
        {
            return GreisParamUtilities.MultiDuoEpoch;
        }
    }
}
