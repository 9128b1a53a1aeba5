namespace DorvoTor
{
    /// <summary>
    /// Dilution of precision values carrying a solution type.
    /// </summary>
    public class DilutionOfPrecision : TelnerenMessageSol
    {
        public DilutionOfPrecision(string header, byte cs) : base(header, cs) { }

        public float HDop { get; set; }

        public float VDop { get; set; }

        /// <summary>
        /// Time DOP
        /// </summary>
        public float TDop { get; set; }

        /// <summary>
        /// Equivalent in range DOP
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public float EDop { get; set; }
    }
}
