/*
 * OemLinux variant that only changes the reported model to RsS.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
    class RsSReceiver : OemLinuxGnssReceiver
    {
        public RsSReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.RsS;
    }
}
