/*
 * DeltaS variant for a dual-antenna DMI setup that reports IMU, IMU driver and Bl, and uses the
 * DMI epoch set and the duo spectrum init pack.
 */
using Gnss.Greis;
using System.Linq;

namespace Gnss.RcModels
{
    class DeltaDmiGnssReceiver : DeltaSGnssReceiver
    {
        public DeltaDmiGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
            // These go through the base setters; the IsDuo getter override below returns true
            // regardless.
            IsMultiAnt = true;
            IsDuo = true;
        }

        protected override RcModel RcModel => RcModel.Delta_DMI;

        public override bool IsDuo => true;
        public override GreisCommand[] EpochMessages()
        {
            return GreisParamUtilities.DmiEpoch;
        }
        public override bool HasImu => true;
        public override bool HasImuDriver => true;
        public override bool HasBl => true;
        public override GreisCommand[] SpectrumInitPack => GreisParamUtilities.GetNewDuoSpectrumParamPack;

        public override GreisCommand[] DmEpochMessages()
        {
            // ToList copies DmEpoch, so appending DmDmiEpoch leaves DmEpoch unchanged; n base
            // messages give n+1.
            var result = GreisParamUtilities.DmEpoch.ToList();
            result.Add(GreisParamUtilities.DmDmiEpoch);
            return result.ToArray();
        }
    }
}
