namespace NetInterfaces
{
    /// <summary>
    /// Codes of events shown as a status text.
    /// </summary>
    public enum EventCode
    {
        SpectraLoading,
        SpectraSaving
    }
}
