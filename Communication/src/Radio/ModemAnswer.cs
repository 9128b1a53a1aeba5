namespace Communication.Radio
{
    /// <summary>
    /// Text the modem sent back for one command; empty when nothing came in time.
    /// </summary>
    public class ModemAnswer
    {
        public string Answer { get; set; } = string.Empty;
    }
}
