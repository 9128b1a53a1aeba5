namespace Gnss
{
    /// <summary>
    /// AGC parameters of the receiver (IRcModel.GetAgcParamsAsync, GetAgcMultiParamsAsync).
    /// </summary>
    public class AgcState
    {
    }
}
