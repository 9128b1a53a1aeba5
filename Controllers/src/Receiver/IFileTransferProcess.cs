/*
 * A cancellable file transfer that reports IFileLoadStatus updates to observers.
 */
using System;
using NetInterfaces;

namespace Controllers.Receiver
{
    public interface IFileTransferProcess : IObservable<IFileLoadStatus>
    {
        void CancelFileTransfer();
    }
}
