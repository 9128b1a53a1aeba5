/*
 * Writes timestamped entries to a per-application log file through one shared TraceSource set up
 * in the static constructor. Each Trace method checks its argument, adjusts the listeners' output
 * options and hands off to TraceInternal. TraceInternal writes the event under a lock and flushes
 * every listener. Warning, Error and Critical add the call stack to the options, and TraceInfo
 * resets them to the date and time alone, so which options apply depends on the preceding call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;

namespace Utilities
{
    /// <summary>
    /// Вывод сообщений в журнал
    /// </summary>
    public class Logger
    {
        private static readonly TraceSource _source;
        private static LogType _logType;
        private static string _path;

        static Logger()
        {
            _source = new TraceSource("NetView_Modem Logger");
            _logType = LogType.File;      

            _source.Switch = new SourceSwitch("sourceSwitch", "All");
            _source.Switch.Level = SourceLevels.All;
            // Removing the Default listener keeps entries out of the debugger output; only the
            // file listener added below receives them.
            _source.Listeners.Remove("Default");
            
            _path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.LogPath);

            // GetEntryAssembly is null in some hosts (unmanaged callers, test runners); the log is
            // then named after this assembly.
            var appName = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name + ".log";
            var file = System.IO.Path.Combine(_path, appName);
            // The previous run's log is deleted, so each process starts with a fresh file.
            if (File.Exists(file))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                    TraceError(ex);
                }         
            }
            var listener = new TextWriterTraceListener(file);
            // Information and more severe levels pass, as do Start and Stop events; Verbose
            // entries are dropped by this listener even though the switch passes everything.
            listener.Filter = new EventTypeFilter(SourceLevels.Information | SourceLevels.ActivityTracing);
            
            listener.TraceOutputOptions |= TraceOptions.DateTime ;
            _source.Listeners.Add(listener);
        }

        private static void TraceInternal(TraceEventType eventType, string message)
        {
            if (_source != null)
            {
                // Only SecurityException is swallowed here; IO errors and other exceptions reach
                // the caller.
                try
                {
                    // The folder is checked on every call, before the listener writes to its file.
                    if (!Directory.Exists(_path))
                        Directory.CreateDirectory(_path);

                    if (_logType == LogType.File)
                    {
                        // One writer at a time: the file listener's writer is not thread-safe.
                        lock (_source)
                        {
                            _source.TraceEvent(eventType,
                                (int) eventType, message);
                            foreach (TraceListener listener in _source.Listeners)
                            {
                                listener.IndentSize = 4;
                                // Flushing after every event puts each entry on disk at once
                                // instead of leaving it in the writer's buffer.
                                listener.Flush();
                            }
                        }
                    }
                    else
                    {
                       Debug.WriteLine("Send Mail");
                    }
                }
                catch (SecurityException)
                {
                }
            }
        }

        public static void TraceStart(string message)
        {           
            TraceInternal(TraceEventType.Start, message);
        }

        public static void TraceStop(string message)
        {
            TraceInternal(TraceEventType.Stop, message);
        }

        public static void TraceInfo(string message)
        {
            // A null or empty message throws before anything is written; TraceStart and TraceStop
            // make no such check.
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            foreach (TraceListener listener in _source.Listeners)
            {
                // Assigning rather than OR-ing clears the Callstack flag that an earlier warning,
                // error or critical call left on the listeners.
                listener.TraceOutputOptions = TraceOptions.DateTime;
            }
            TraceInternal(TraceEventType.Information, message);
        }

        public static void TraceWarning(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            foreach (TraceListener listener in _source.Listeners)
            {
                // The flag stays set for later Start and Stop entries until the next TraceInfo
                // resets it.
                listener.TraceOutputOptions |= TraceOptions.Callstack;
            }
            
            TraceInternal(TraceEventType.Warning, message);
        }

        public static void TraceError(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            foreach (TraceListener listener in _source.Listeners)
            {
                listener.TraceOutputOptions |= TraceOptions.Callstack;
            }
            
            TraceInternal(TraceEventType.Error, message);

        }

        public static void TraceError(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            foreach (TraceListener listener in _source.Listeners)
            {
                listener.TraceOutputOptions |= TraceOptions.Callstack;
            }
            
            // Only the exception's message is logged. The Callstack option records the stack of
            // this call, not the exception's own StackTrace.
            TraceInternal(TraceEventType.Error, ex.Message);
        }

        public static void TraceCritical(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            foreach (TraceListener listener in _source.Listeners)
            {
                listener.TraceOutputOptions |= TraceOptions.Callstack;
            }

            TraceInternal(TraceEventType.Critical, message);
        }
    }
}
