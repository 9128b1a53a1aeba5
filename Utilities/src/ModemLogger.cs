/*
 * Writes entries to a separate modem log file through its own TraceSource, using the same set of
 * Trace methods as the main logger. The source switch and the listener filter both pass only
 * Information and more severe levels. Writes go straight through TraceInternal without a lock and
 * without changes to the listeners' output options, so each entry carries only the date and time.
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
    public class ModemLogger
    {
        private static readonly TraceSource _source;
        private static LogType _logType;
        private static string _path;

        static ModemLogger()
        {
            _source = new TraceSource("NetModemLogger");
            _logType = LogType.File;      

            // The second argument is the switch's default level; Information lets Information,
            // Warning, Error and Critical events through.
            _source.Switch = new SourceSwitch("sourceSwitch", "Information") ;
            _source.Listeners.Remove("Default");
            
            _path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DRAVIRIX NET\\Logs");


            // The existing file is not deleted, and the listener's file-name constructor appends,
            // so entries accumulate across runs.
            var appName = Assembly.GetEntryAssembly().GetName().Name + "_modem.log";
            var listener = new TextWriterTraceListener(System.IO.Path.Combine(_path,appName));
            listener.Filter = new EventTypeFilter(SourceLevels.Information);
            
            listener.TraceOutputOptions |= TraceOptions.DateTime ;
            _source.Listeners.Add(listener);
        }

        private static void TraceInternal(TraceEventType eventType, string message)
        {
            if (_source != null)
            {
                try
                {
                    // The folder is created here at write time rather than in the constructor,
                    // before the listener writes to its file.
                    if (!Directory.Exists(_path))
                        Directory.CreateDirectory(_path);

                    if (_logType == LogType.File)
                    {
                        _source.TraceEvent(eventType,
                            (int) eventType, message);
                        foreach (TraceListener listener in _source.Listeners)
                        {
                            listener.IndentSize = 4;
                            // Each event is flushed at once, so it reaches the file even if the
                            // process ends soon after.
                            listener.Flush();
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
            // Null or empty messages throw, while TraceStart and TraceStop pass any message
            // through.
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            TraceInternal(TraceEventType.Information, message);
        }

        public static void TraceWarning(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            TraceInternal(TraceEventType.Warning, message);
        }

        public static void TraceError(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            TraceInternal(TraceEventType.Error, message);

        }

        public static void TraceError(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            // Logs only the exception's message, without its stack trace.
            TraceInternal(TraceEventType.Error, ex.Message);
        }

        public static void TraceCritical(string message)
        {
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(message);

            TraceInternal(TraceEventType.Critical, message);
        }
    }
}
