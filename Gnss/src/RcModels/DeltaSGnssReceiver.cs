/*
 * DeltaS model definition that reports Linux and the new spectrum style unconditionally; the
 * Delta3S and DMI variants build on it.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class DeltaSGnssReceiver : SpecificModelBase
    {
        public DeltaSGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.DeltaS;

        public override bool IsLinux => true;

        public override bool IsNewSpectrum => true;
    }
}
