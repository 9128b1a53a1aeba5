namespace Gnss
{
    /// <summary>
    /// Sensitivity parameters used to colour the signal values (IRcModel.GetGotParamsAsync).
    /// </summary>
    public class RefGot
    {
    }
}
