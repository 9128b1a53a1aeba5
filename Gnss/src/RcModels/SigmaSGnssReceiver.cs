namespace Gnss.RcModels
{
    /// <summary>
    /// Sigma S; its DMI variant adds the antennas, sensors and Linux traits.
    /// </summary>
    class SigmaSGnssReceiver : SpecificModelBase
    {
        public SigmaSGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Sigma_S;
    }
}
