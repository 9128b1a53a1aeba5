/*
 * Duo variant with IMU: keeps the multi-antenna duo setup from DuoGnssReceiver and adds Linux, the
 * new spectrum style, IMU, IMU driver and Bl.
 */
using Gnss.Greis;
using System.Linq;

namespace Gnss.RcModels
{
    class TreDuoImuGnssReceiver : DuoGnssReceiver
    {
        public TreDuoImuGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.TreDuoImu;

        public override bool IsLinux => true;
        public override bool IsNewSpectrum => true;
        public override bool HasImu => true;
        public override bool HasBl => true;
        public override bool HasImuDriver => true;
        public override GreisCommand[] SpectrumInitPack => GreisParamUtilities.GetNewDuoSpectrumParamPack;
        /// <summary>
        /// Replaces the MultiDuoEpoch set inherited from DuoGnssReceiver with the DMI epoch set.
        /// </summary>
        public override GreisCommand[] EpochMessages()
        {
            return GreisParamUtilities.DmiEpoch;
        }

        public override GreisCommand[] DmEpochMessages()
        {
            // Builds a new array of DmEpoch plus DmDmiEpoch; if DmEpoch held 5 commands, 6 are
            // returned.
            var result = GreisParamUtilities.DmEpoch.ToList();
            result.Add(GreisParamUtilities.DmDmiEpoch);
            return result.ToArray();
        }
    }
}
