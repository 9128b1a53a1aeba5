namespace ModemSpectraData
{
    /// <summary>
    /// Modem Id lists that ModemSpectrumParams.Type uses to classify a receiver.
    /// </summary>
    public static class Constants
    {
        public static readonly string[] FhModem = {"41", "51", "80", "81", "82", "138"};
        public static readonly string UhfFhModem = "111";
        public static readonly string[] BeaconModem = {"36"};
    }
}
