namespace AndroidSupport.Transport
{
    /// <summary>
    /// The name the transport files import; every value comes from Communication.Constants.
    /// </summary>
    public class Constants : Communication.Constants
    {
    }
}
