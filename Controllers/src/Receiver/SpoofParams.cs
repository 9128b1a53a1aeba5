namespace Controllers.Receiver
{
    /// <summary>
    /// Spoofing detection settings read from the receiver; Error holds the first refusal, empty
    /// when all were read.
    /// </summary>
    public class SpoofParams
    {
        public string Error { get; set; } = string.Empty;

        public bool SpoofMode { get; set; }

        public string LnaGain { get; set; } = string.Empty;

        public bool Position { get; set; }

        public bool IndependentLock { get; set; }

        public bool HdmMode { get; set; }
    }
}
