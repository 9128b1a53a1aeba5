/*
 * Writes raw byte chunks from the ChunkConsumer base straight into a file and flushes after each
 * one. StartLog opens or truncates the target and must be called before data arrives. Before that,
 * and after StopLog, writes fail and are only reported to debug output. Dispose releases the
 * stream whether or not StopLog ran.
 */
using System;
using System.IO;

namespace Utilities
{
    public class RawLogger : ChunkConsumer<byte>, IDisposable
    {                                       
        private FileStream _logFile;
        private bool _disposed;

        public RawLogger()
        {
            InitActionBlock();
        }

        public void StartLog(string fileName)
        {
            if (_logFile != null)
                StopLog();

            // Create truncates an existing file before writing from its start.
            _logFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Throws NullReferenceException if no log was ever started. The closed stream stays in
        /// _logFile afterwards.
        /// </summary>
        public void StopLog()
        {
            _logFile.Close();
        }

        public void WriteFile(byte[] data)
        {
            try
            {
                _logFile.Write(data, 0, data.Length);
                _logFile.Flush();
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
        }

        public override void ConsumeChunk(byte[] data)
        { WriteFile(data); }

        public void OnCompleted()
        {
            StopLog();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_logFile != null)
                    _logFile.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Passes false so the finalizer leaves the stream alone, since managed objects may already
        /// have been finalized.
        /// </summary>
        ~RawLogger()
        {
            Dispose(false); 
        }
    }
}
