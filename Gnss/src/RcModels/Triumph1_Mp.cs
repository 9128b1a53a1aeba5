namespace Gnss.RcModels
{
    /// <summary>
    /// Triumph1 Mp; Pulser One is the same receiver under its own identity and part number.
    /// </summary>
    class Triumph1_Mp : SpecificModelBase
    {
        public Triumph1_Mp(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Tr1Mp;
    }
}
