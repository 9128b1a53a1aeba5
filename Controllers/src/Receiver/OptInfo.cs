namespace Controllers.Receiver
{
    /// <summary>
    /// One receiver option as the receiver reports it: the raw current, purchased and leased
    /// values and the expiry date.
    /// </summary>
    public class OptInfo
    {
        public string Option { get; set; }

        public string CurrentRaw { get; set; }

        public string PurchasedRaw { get; set; }

        public string LeasedRaw { get; set; }

        public string Date { get; set; }
    }
}
