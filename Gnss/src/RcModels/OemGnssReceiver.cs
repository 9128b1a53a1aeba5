/*
 * OEM model definition reporting RcModel.Oem, with neither modem nor modem driver; other OEM
 * variants extend it.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class OemGnssReceiver : SpecificModelBase
    {
        public OemGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Oem;
        public override bool HasModem => false;
        public override bool HasModemDriver => false;
    }
}
