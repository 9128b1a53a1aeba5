namespace NetInterfaces
{
    /// <summary>
    /// Output message formats; Telneren is zero and Rtcm3 is one by declaration order.
    /// </summary>
    public enum OutputMessages
    {
        Telneren,
        Rtcm3,
        /// <summary>
        /// No output messages; last, so the values above stay.
        /// </summary>
        None,
    }
}
