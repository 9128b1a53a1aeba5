namespace ReceiverControls.RcParamsViews
{
    /// <summary>
    /// Which point of the antenna a position refers to.
    /// </summary>
    public enum ApcMode
    {
        /// <summary>
        /// Antenna reference point.
        /// </summary>
        Arp,
        /// <summary>
        /// Antenna phase center.
        /// </summary>
        Apc
    }
}
