namespace NetInterfaces
{
    /// <summary>
    /// Статус антенны приемника.
    /// </summary>
    public enum RcAntennaStatus
    {
        /// <summary>
        /// Fixed is zero, so it is the default value for a field of this type.
        /// </summary>
        Fixed,
        Moving
    }
}
