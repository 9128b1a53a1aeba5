namespace Gnss.RcModels
{
    /// <summary>
    /// Triumph3 carries a compass and levels; Omega builds on it without them.
    /// </summary>
    class Triumph3GnssReceiver : SpecificModelBase
    {
        public Triumph3GnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Tr3;

        public override bool HasCompass => true;

        public override bool HasLevels => true;
    }
}
