namespace NetInterfaces
{
    /// <summary>
    /// Static information of a receiver: identity, versions and reference position.
    /// </summary>
    public class RcSettings
    {
        public RcSettings()
        {
        }

        public string ID { get; set; }

        public string Model { get; set; }

        public Vendor Vendor { get; set; }

        public string FWVersion { get; set; }

        public string BoardVer { get; set; }

        public int Hw { get; set; }

        public string Serial { get; set; }

        public GeoPoint GeoPoint { get; set; }
    }
}
