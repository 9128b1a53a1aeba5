/*
 * Pairing and unpairing calls, each reporting success as a bool, that publish IPairingStatus
 * updates to observers.
 */
using System;
using System.Threading.Tasks;

namespace Controllers.Processors
{
    public interface IPairProcessor : IObservable<IPairingStatus>
    {
        Task<bool> Pair();
        Task<bool> Unpair();
        Task<bool> PairSigma();
        Task<bool> UnpairSigma();
    }
}
