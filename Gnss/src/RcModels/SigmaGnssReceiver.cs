namespace Gnss.RcModels
{
    /// <summary>
    /// Sigma pairs over Bluetooth through its own path (IRcModel.BltSigmaPairedAsync).
    /// </summary>
    class SigmaGnssReceiver : SpecificModelBase
    {
        public SigmaGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Sigma;

        public override bool IsSigmaPair => true;
    }
}
