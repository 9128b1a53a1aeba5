using Utilities;

namespace Controllers.Processors
{
    /// <summary>
    /// Pushes pairing progress, errors and completion to the subscribed views.
    /// </summary>
    public class PairObservable : Observable<IPairingStatus>
    {
    }
}
