/*
 * Base class for transfers that move a file over a communication session through a protocol object
 * made by an injected factory, and that report progress to subscribers. StartLoading creates that
 * object, subscribes this instance to its integer progress, and runs the subclass's TransferFile
 * on a worker thread. Each progress value is passed on with Length to FileMonitor observers. The
 * object is held in a field only while a transfer runs, so CancelFileTransfer can reach it.
 */
namespace Controllers.Receiver
{
    using System;
    using System.Threading.Tasks;

    using Communication;

    using NetInterfaces;

    using Utilities;

    public abstract class FileTransferProcessor : IFileTransferProcess, IObservable<IFileLoadStatus>, IObserver<int>
    {
        private int _fileLoaded;

        private ICommunicationSession _session;

        private readonly int _blockSize;

        private readonly bool _stream;

        private readonly IAbstractDtpFactory _dtpFactory;

        private IDtp _dtp;

        public bool Canceled { get; protected set; }

        protected int FileLoaded { get => this._fileLoaded; set => this._fileLoaded = value; }

        public string ErrorMessage { get; private set; }

        public int Length { get; protected set; }

        public double Speed { get; protected set; }

        protected FileLoadObservable FileMonitor = new FileLoadObservable();

        protected abstract bool TransferFile(IDtp dtp);

        public FileTransferProcessor(ICommunicationSession session, int blockSize, bool stream, IAbstractDtpFactory dtpFactory)
        {
            this._session = session;
            this._blockSize = blockSize;
            this._stream = stream;
            this._dtpFactory = dtpFactory;
        }

        public IDisposable Subscribe(IObserver<IFileLoadStatus> observer)
        {
            return this.FileMonitor.Subscribe(observer);
        }

        /// <summary>
        /// Returns TransferFile's result, or false if it throws. The protocol's own error text or
        /// the exception message is stored trimmed in ErrorMessage.
        /// </summary>
        protected async Task<bool> StartLoading()
        {
            Logger.TraceInfo("StartLoading");
            bool result = false;
            using (this._dtp = this._dtpFactory.CreateDtp(this._session, this._blockSize, this._stream))
            {
                await Task.Run(
                   () =>
                   {
                       using (this._dtp.Subscribe(this))
                       {
                           try
                           {
                               result = this.TransferFile(this._dtp);
                               if (!string.IsNullOrEmpty(this._dtp.Error))
                               {
                                   this.ErrorMessage = this._dtp.Error.Trim();
                               }
                           }
                           catch (Exception exc)
                           {
                               Logger.TraceError(exc);
                               this.ErrorMessage = exc.Message.Trim();
                           }
                       }
                   });
            }

            // Cleared after disposal, so CancelFileTransfer does nothing once the transfer has
            // ended.
            this._dtp = null;
            return result;
        }

        public virtual void CancelFileTransfer()
        {
            this._dtp?.CancelFileTransfer();
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Each progress count is stored and pushed to subscribers with the total; for example,
        /// 4096 bytes loaded of a Length of 10000.
        /// </summary>
        public void OnNext(int value)
        {
            this.FileLoaded = value;
            this.FileMonitor.Update(new FileLoadStatus { FileLoaded = value, FileLength = this.Length });
        }
    }
}
