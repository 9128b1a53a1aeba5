namespace Communication.Transport
{
    /// <summary>
    /// Marks a byte link to a device; the members live on TransportBase.
    /// </summary>
    public interface ITransport
    {
    }
}
