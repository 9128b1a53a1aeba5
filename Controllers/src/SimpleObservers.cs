/*
 * Captures the text of a command exchange. The base class takes each command from OnNext and each
 * reply from a chunk of strings joined without separators. The derived logger also appends both to
 * a per-instance text file under the user's application data, which OnError, OnCompleted or
 * Dispose closes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Communication;
using Utilities;

namespace Controllers
{
	public class CommandObserverReplyConsumer : ChunkConsumer<string>, IObserver<string>
	{
		public virtual string Command { get; set; }
		public virtual string Reply { get; set; }

		public CommandObserverReplyConsumer()
		{
			InitActionBlock();
		}

		public override void ConsumeChunk(string[] data)
		{
			// For example, the array {"OK", "\r\n"} becomes "OK\r\n"; each call replaces the
			// previous Reply.
			Reply = string.Join("", data);
		}

		public virtual void OnNext(string value)
		{
			Command = value;
		}

		public virtual void OnError(Exception error)
		{
		}

		public virtual void OnCompleted()
		{
		}
	}

	public class CommandReplyFileLogger : CommandObserverReplyConsumer, IDisposable
	{
        private string _command;

		private string _reply;

		private readonly TextWriter _logFile;
		private bool _disposed;
		private object _lock = new object();

		public CommandReplyFileLogger(string name)
		{
			var logDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.LogPath);
			// The timestamp has one-second resolution, and File.CreateText replaces an existing
			// file of the same name. Hosts without an entry assembly (test runners) name the file
			// after this assembly.
			var logFileName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name + "_modem_" + DateTime.Now.ToString("yy_MM_dd__H_mm_ss") + "_" + name + ".log";
			if (!Directory.Exists(logDirPath)) Directory.CreateDirectory(logDirPath);
			_logFile = File.CreateText(Path.Combine(logDirPath, logFileName));
		}

		public override string Command
		{
            get { return _command; }
			set
			{
                _command = value;
				// Only the In: prefix is added, with no line break, so line separation depends on
				// the command and reply text itself.
				WriteFile(string.Format(CultureInfo.InvariantCulture, "In: {0}", value));
			}
		}

		public override string Reply
		{
			get { return _reply; }
			set
			{
				_reply = value;
                WriteFile(value);
			}
		}

		public void WriteFile(string data)
		{
			try
			{
				// The lock keeps a write and its flush together when commands and replies arrive
				// on different threads; a write after the file is closed throws
				// ObjectDisposedException, which is logged here instead of reaching the caller.
				lock (_lock)
					{
					_logFile.Write(data);
					_logFile.Flush();
				}
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
		}

		public override void OnError(Exception error)
		{
			_logFile.Close();
		}

		public override void OnCompleted()
		{
			_logFile.Close();
		}

		#region Implementation of IDisposable

		/// <summary>
		/// Освободить все занятые ресурсы.
		/// </summary>
		/// <filterpriority>2</filterpriority>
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
				{
					_logFile.Dispose();
				}
			}
			_disposed = true;
		}

		~CommandReplyFileLogger()
		{
			// Runs without the disposing flag, so it leaves the managed writer alone and only
			// marks the object disposed.
			Dispose(false);
		}

		#endregion
	}
}
