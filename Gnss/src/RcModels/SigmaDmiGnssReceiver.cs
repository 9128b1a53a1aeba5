/*
 * SigmaS variant for a dual-antenna DMI setup. It forces duo, Linux and the new spectrum style,
 * reports IMU, IMU driver and Bl, and uses the DMI epoch set and the duo spectrum init pack.
 */
using Gnss.Greis;
using System.Linq;

namespace Gnss.RcModels
{
    class SigmaDmiGnssReceiver : SigmaSGnssReceiver
    {
        public SigmaDmiGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
            // Sets the base flags through their setters; the IsDuo getter override below still
            // returns true whatever they hold.
            IsMultiAnt = true;
            IsDuo = true;
        }

        protected override RcModel RcModel => RcModel.Sigma_DMI;

        public override bool IsDuo => true;
        public override GreisCommand[] EpochMessages()
        {
            return GreisParamUtilities.DmiEpoch;
        }

        public override bool IsLinux => true;
        public override bool IsNewSpectrum => true;
        public override bool HasImu => true;
        public override bool HasBl => true;
        public override bool HasImuDriver => true;
        public override GreisCommand[] SpectrumInitPack => GreisParamUtilities.GetNewDuoSpectrumParamPack;

        public override GreisCommand[] DmEpochMessages()
        {
            // Copies DmEpoch into a list before appending DmDmiEpoch, so the result has one more
            // message and DmEpoch itself is unchanged.
            var result = GreisParamUtilities.DmEpoch.ToList();
            result.Add(GreisParamUtilities.DmDmiEpoch);
            return result.ToArray();
        }
    }
}
