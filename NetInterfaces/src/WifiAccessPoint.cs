namespace NetInterfaces
{
    /// <summary>
    /// A Wi-Fi network the receiver can join.
    /// </summary>
    public class WifiAccessPoint
    {
        public string Ssid { get; set; }

        public override string ToString()
        {
            return Ssid;
        }
    }
}
