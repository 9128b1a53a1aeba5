namespace NetInterfaces
{
    /// <summary>
    /// Settings of an external converter to RINEX: the program, the RINEX version and the extra
    /// command-line switches.
    /// </summary>
    public class RinexSettings
    {
        public virtual string CommandLine { get; set; }

        public virtual string RinexVersion { get; set; }

        public virtual string Convertor { get; set; }
    }
}
