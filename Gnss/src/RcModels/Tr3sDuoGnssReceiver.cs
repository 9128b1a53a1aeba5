/*
 * TreDuoImu variant that only changes the reported model to Tr3sDuo.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class Tr3sDuoGnssReceiver : TreDuoImuGnssReceiver
    {
        public Tr3sDuoGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Tr3sDuo;
    }
}
