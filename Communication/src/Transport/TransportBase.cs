using System;
using System.Threading.Tasks;
using Utilities;
using System.Threading.Tasks.Dataflow;

namespace Communication.Transport
{
    public abstract class TransportBase : ITransport, IDisposable
    {
        bool disposed = false;

        public string Error { get; protected set; } = string.Empty;
        /// <summary>
        /// Milliseconds since UTC midnight, starting at construction time. For example, 01:00:00
        /// UTC gives 3,600,000. The value wraps back to 0 at midnight.
        /// </summary>
        public double LastDataTod { get; protected set; } = DateTime.UtcNow.TimeOfDay.TotalMilliseconds;

        public abstract string ChannelInfo { get; }
        public virtual bool IsOpen { get; protected set; }
        public abstract Task<bool> OpenAsync();
        public abstract bool Open();
        public abstract Task AsyncRead();

        public ITargetBlock<byte[]> Target { get; set; }

        public char LogicalPort { get; set; }
        public object BlockSize { get; internal set; }

        public virtual int PortBaudRate { get; set; } // Baud rate that current transport is connected to
        public virtual int UserBaudRate { get; } // Modem speed if modem connected
        public virtual bool IsBaudRateChangable { get { return false; } }

        public virtual bool IsSerial { get { return false; } }
        public virtual bool IsFtdi { get { return false; } }
        public virtual bool IsFtdiSerial { get { return false; } }
        public virtual bool IsBlt { get { return false; } }
        public virtual bool IsUsb { get { return false; } }
        public virtual bool IsNewUsb { get { return false; } }
        public virtual bool NeedPing { get { return false; } }
        public virtual bool IsTcpRaw { get { return false; } }
        public virtual bool RtsEnable { get { return true; } }
        public virtual string RtChannelInfo { get { return ChannelInfo; } }
        public virtual int ReadTimeout { get { return 20000; } }

        public virtual bool PortMatch()
        {
            return true;
        }
        
        public virtual void SetHandshake()
        {
        }



        public virtual void SetBaudRate()
        {
        }

        public virtual void Login()
        {
        }

       public virtual void Password()
        {
        }
      
        /// <summary>
        /// Never throws. Any failure from SendBytes is logged and its message is kept in Error.
        /// Error is not reset by a later successful send, so it holds the most recent failure.
        /// </summary>
        public void Send(byte[] bytes)
        {
            try
            {
                SendBytes(bytes);
            }
            catch (System.IO.IOException ioe)
            {
                Error = ioe.Message;
                Logger.TraceError(ioe);
            }
            catch (TimeoutException te)
            {
                Error = te.Message;
                Logger.TraceError(te);
            }
            catch (Exception e)
            {
                Error = e.Message;
                Logger.TraceError(e);
            }
        }

        public abstract void SendBytes(byte[] bytes);

        internal virtual void ClearBuffers()
        {
        }

        /// <summary>
        /// Completing Target tells the pipeline that no more data will come. Overrides must call
        /// this, or the pipeline is never completed.
        /// </summary>
        public virtual void Close()
        {
            if (Target != null)
                Target.Complete(); //Close local    
        }

        /// <summary>
        /// Target must be set before data is produced, because SendAsync rejects a null target. The
        /// awaited task waits while the block postpones.
        /// </summary>
        protected virtual async Task ProduceAsync(byte[] data)
        {
            await DataflowBlock.SendAsync(Target, data);
        }

        #region IDisposable
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) below.
            Dispose(true);
            // Stops the finalizer from running Dispose(false) after cleanup has already happened.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Logging runs on every call, including repeats, because it comes before the disposed
        /// check. Close only runs on the disposing path, since Target is a managed object that may
        /// already be gone during finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Logger.TraceInfo("Transport dispose " + ChannelInfo);
            if (disposed)
                return;
            if (disposing)
                Close();
            disposed = true;
        }

        // This finalizer is called when Garbage collection occurs, but only if
        // the IDisposable.Dispose method doesn't get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide finalize methods in types derived from this class.
        ~TransportBase()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        #endregion
    }
}
