/*
 * Sigma variant that only changes the reported model to JLink.
 */
namespace Gnss.RcModels
{
    class JLinkGnssReceiver : SigmaGnssReceiver
    {
        public JLinkGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.JLink;
    }
}
