namespace Communication.Radio
{
    /// <summary>
    /// Fixed details read from a modem (or its MCU) when the session opens.
    /// </summary>
    public class ModemStaticInfo
    {
        public string DefaultName { get; set; }
    }
}
