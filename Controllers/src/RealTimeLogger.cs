using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Controllers
{
    /// <summary>
    /// Runs the real-time logger program (Constants.RealTimeLogger in
    /// Config.ExecutableDirectoryName) on a receiver address with the switches of a ScheduleJob,
    /// passes each line it prints to the observers, and converts the files it closes to RINEX with
    /// the job's converter. Counter is the number of files written (-1 before Start); Status is
    /// the final state shown with it. A job with a FileCount runs FileCount periods, then the
    /// logger is stopped.
    /// </summary>
    public class RealTimeLogger : IObservable<string>, IDisposable
    {
        private readonly string _address;
        private readonly ScheduleJob _job;
        private readonly List<IObserver<string>> _observers = new List<IObserver<string>>();
        private readonly HashSet<string> _converted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> _before;
        private Process _process;
        private volatile bool _finished;
        private bool _stopped;

        /// <summary>
        /// address is what the logger opens (-r): a serial port or a host:port.
        /// </summary>
        public RealTimeLogger(string address, ScheduleJob job)
        {
            _address = address;
            _job = job;
        }

        public int Counter { get; private set; } = -1;

        public string Status { get; private set; } = string.Empty;

        public IDisposable Subscribe(IObserver<string> observer)
        {
            lock (_observers)
            {
                if (!_observers.Contains(observer))
                    _observers.Add(observer);
            }
            return new Unsubscriber(this, observer);
        }

        /// <summary>
        /// Runs the logger and returns when it has ended.
        /// </summary>
        public void Start()
        {
            _finished = false;
            _before = new HashSet<string>(LogFiles(), StringComparer.OrdinalIgnoreCase);
            Counter = 0;
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.ExecutableDirectoryName, Constants.RealTimeLogger + ".exe");
            try
            {
                _process = new Process
                {
                    StartInfo = new ProcessStartInfo(exe, Arguments())
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        WorkingDirectory = _job.Path
                    }
                };
                var errors = new List<string>();
                _process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data == null) return;
                    UpdateCounter();
                    Notify(o => o.OnNext(e.Data));
                };
                _process.ErrorDataReceived += (s, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data)) lock (errors) errors.Add(e.Data);
                };
                _process.Start();
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                // A FileCount of 0 runs until Dispose.
                var limit = _job.FileCount > 0 && _job.Period > 0 ? _job.FileCount * _job.Period * 1000L : -1L;
                if (!_process.WaitForExit(limit < 0 || limit > int.MaxValue ? -1 : (int)limit))
                {
                    Stop();
                }
                _process.WaitForExit();
                UpdateCounter();
                lock (errors)
                {
                    Status = _stopped || _process.ExitCode == 0 ? Resources.Finished
                        : errors.Count > 0 ? errors.Last() : string.Format(CultureInfo.InvariantCulture, "{0} {1}", Resources.ErrorString, _process.ExitCode);
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                Status = e.Message;
            }
            finally
            {
                _finished = true;
            }
            Notify(o => o.OnCompleted());
        }

        /// <summary>
        /// While the logger runs, converts every period the files it has closed (all but the
        /// newest), then the rest once it has ended; does nothing unless the job asks for RINEX.
        /// </summary>
        public async Task StartRinexConvert(TimeSpan period)
        {
            if (!_job.Rinex || _job.RinexSettings == null)
                return;
            while (!_finished)
            {
                await Task.Delay(period);
                await Task.Run(() => Convert(false));
            }
            await Task.Run(() => Convert(true));
        }

        /// <summary>
        /// Stops the logger.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        private string Arguments()
        {
            var args = new List<string>
            {
                Constants.RTAddress, _address,
                Constants.RTDir, Quote(_job.Path),
                Constants.RTTimespan, _job.Period.ToString(CultureInfo.InvariantCulture),
                Constants.RTPrefix, _job.Prefics,
                Constants.RTIntrval, _job.Interval.ToString(CultureInfo.InvariantCulture),
                Constants.RTTimeout, _job.MessagesTimeout.ToString(CultureInfo.InvariantCulture)
            };
            if (_job.Messages != OutputMessages.None)
            {
                args.Add(Constants.RTMessageOutput);
                args.Add(_job.Messages.ToString().ToLowerInvariant());
            }
            return string.Join(" ", args);
        }

        private static string Quote(string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>
        /// Telneren files for Telneren (and no) messages, RTCM 3 files for RTCM 3.
        /// </summary>
        private string Extension => _job.Messages == OutputMessages.Rtcm3 ? Constants.Rtcm3Extension : Constants.TelnerenExtension;

        /// <summary>
        /// The job's files in its folder ("prefix*.ext"), oldest first.
        /// </summary>
        private string[] LogFiles()
        {
            if (string.IsNullOrEmpty(_job.Path) || !Directory.Exists(_job.Path))
                return new string[0];
            return new DirectoryInfo(_job.Path).GetFiles(_job.Prefics + "*" + Extension)
                .OrderBy(f => f.LastWriteTimeUtc).Select(f => f.FullName).ToArray();
        }

        private string[] NewFiles()
        {
            return LogFiles().Where(f => _before == null || !_before.Contains(f)).ToArray();
        }

        private void UpdateCounter()
        {
            Counter = NewFiles().Length;
        }

        private void Convert(bool all)
        {
            if (_job.Messages == OutputMessages.Rtcm3)
                return;
            var files = NewFiles();
            foreach (var file in all ? files : files.Take(files.Length - 1))
            {
                if (_converted.Contains(file))
                    continue;
                _converted.Add(file);
                var line = ConvertFile(file);
                if (!string.IsNullOrEmpty(line))
                    Notify(o => o.OnNext(line));
            }
        }

        /// <summary>
        /// Runs the converter on one file, writing next to it; returns what it printed.
        /// </summary>
        private string ConvertFile(string file)
        {
            var settings = _job.RinexSettings;
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.ExecutableDirectoryName, settings.Convertor);
            if (!File.Exists(exe))
                exe = settings.Convertor;
            var args = string.Join(" ", new[]
            {
                settings.CommandLine,
                NetInterfaces.Constants.V, settings.RinexVersion,
                NetInterfaces.Constants.O, Quote(Path.GetDirectoryName(file)),
                Quote(file)
            }.Where(a => !string.IsNullOrEmpty(a)));
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(exe, args)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                }))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output.Trim();
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                return e.Message;
            }
        }

        private void Stop()
        {
            _stopped = true;
            try
            {
                if (_process != null && !_process.HasExited)
                    _process.Kill();
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
        }

        /// <summary>
        /// Calls each observer outside the lock, so an observer may unsubscribe meanwhile.
        /// </summary>
        private void Notify(Action<IObserver<string>> action)
        {
            IObserver<string>[] observers;
            lock (_observers)
                observers = _observers.ToArray();
            foreach (var observer in observers)
                action(observer);
        }

        private class Unsubscriber : IDisposable
        {
            private readonly RealTimeLogger _logger;
            private readonly IObserver<string> _observer;

            public Unsubscriber(RealTimeLogger logger, IObserver<string> observer)
            {
                _logger = logger;
                _observer = observer;
            }

            public void Dispose()
            {
                lock (_logger._observers)
                    _logger._observers.Remove(_observer);
            }
        }
    }
}
