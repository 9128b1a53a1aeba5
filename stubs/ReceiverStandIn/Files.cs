// A stand-in for the GNSS receiver device: its files (/log, /upgrade) and the log ports that record into them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ReceiverStandIn
{
    public partial class Receiver
    {
        private class LogPort
        {
            public string Path;
            public string[] Names;
            public double Period;
            public DateTime Next;
        }

        /// <summary>
        /// Content of the files written here; a file of params.txt ("/log/name size") reads as
        /// its size in bytes 0, 1, 2, ...
        /// </summary>
        private readonly Dictionary<string, List<byte>> _files = new Dictionary<string, List<byte>>();
        private readonly Dictionary<char, LogPort> _logPorts = new Dictionary<char, LogPort>();
        private Thread _recorder;

        /// <summary>
        /// Number of a block sent with one data byte flipped on its first try, as a noisy line
        /// would; -1: none.
        /// </summary>
        public int NoisyDataBlock { get; set; } = -1;

        /// <summary>
        /// Number of a block sent with a wrong end byte on its first try; -1: none.
        /// </summary>
        public int NoisyEndBlock { get; set; } = -1;

        /// <summary>
        /// Content of a file ("/log/name" or "/upgrade/name"); null when there is none.
        /// </summary>
        public byte[] ReadFile(string path)
        {
            lock (_params)
            {
                if (_files.TryGetValue(path, out var data)) return data.ToArray();
                if (!path.StartsWith("/log/") || !_params.TryGetValue(path, out var size)) return null;
                return Enumerable.Range(0, int.Parse(size, CultureInfo.InvariantCulture)).Select(i => (byte)i).ToArray();
            }
        }

        /// <summary>
        /// Stores a file put to /log (then listed with its size) or /upgrade (a firmware, taken:
        /// the receiver restarts with it, Actions.cs).
        /// </summary>
        internal void WriteFile(string path, byte[] data)
        {
            lock (_params)
            {
                _files[path] = data.ToList();
                if (path.StartsWith("/log/")) Resize(path);
                else TakeFirmware(path);
            }
        }

        internal static bool Writable(string path)
        {
            return path.StartsWith("/log/") || path.StartsWith("/upgrade/");
        }

        internal string RemoveFile(string path)
        {
            lock (_params)
            {
                if (_logPorts.Values.Any(p => p.Path == path)) return "{2,,file is being written}";
                if (!path.StartsWith("/log/") || !_params.Remove(path)) return "{1,,no such file}";
                _files.Remove(path);
                _readOnly.Remove(path);
                return null;
            }
        }

        private void Resize(string path)
        {
            _params[path] = _files[path].Count.ToString(CultureInfo.InvariantCulture);
            _readOnly.Add(path);
        }

        /// <summary>
        /// "em,/dev/log/X,msgs:period": log port X starts writing its file ("/par/log/X/name"),
        /// anew unless "/par/log/X/append" is on, one epoch of the messages every period; a
        /// message set ("/msg/def") stands for the messages it holds.
        /// </summary>
        internal void LogOrder(string port, string spec)
        {
            if (!port.StartsWith("/dev/log/") || port.Length != 10) return;
            var id = port[9];
            var names = ReceiverConnection.Messages(spec, out var period);
            lock (_params)
            {
                if (!_params.TryGetValue("/par/log/" + id + "/name", out var file) || file.Length == 0) return;
                var set = spec.Split(':')[0];
                if (_params.TryGetValue(set, out var held))
                    names = held.Trim('{', '}').Split(',').Where(i => i.Contains('='))
                        .Select(i => i.Substring(0, i.IndexOf('=')).Split('/').Last()).ToArray();
                var path = "/log/" + file;
                if (!_files.ContainsKey(path)) _files[path] = (ReadFile(path) ?? new byte[0]).ToList();
                if (!_params.TryGetValue("/par/log/" + id + "/append", out var append) || append != "on") _files[path].Clear();
                Resize(path);
                _params["/par/log/" + id + "/epochs"] = "0";
                _params["/par/out/dev/log/" + id] = "{" + string.Join(",", names.Select(n => n + "={" +
                    period.ToString("F2", CultureInfo.InvariantCulture) + ",0.00}")) + "}";
                _logPorts[id] = new LogPort { Path = path, Names = names, Period = period, Next = DateTime.UtcNow };
                if (_recorder == null)
                {
                    _recorder = new Thread(Record) { IsBackground = true, Name = "receiver log" };
                    _recorder.Start();
                }
            }
        }

        /// <summary>
        /// "dm,/dev/log/X": the port stops and closes its file (its name empties).
        /// </summary>
        internal void LogStop(string port)
        {
            if (!port.StartsWith("/dev/log/") || port.Length != 10) return;
            lock (_params)
            {
                if (!_logPorts.Remove(port[9])) return;
                _params["/par/log/" + port[9] + "/name"] = string.Empty;
                _params["/par/out/dev/log/" + port[9]] = "{}";
            }
        }

        private void Record()
        {
            while (true)
            {
                Thread.Sleep(5);
                var now = DateTime.UtcNow;
                ReceiverConnection encoder;
                lock (_connections) encoder = _connections.FirstOrDefault();
                lock (_params)
                {
                    if (_logPorts.Count == 0)
                    {
                        _recorder = null;
                        return;
                    }
                    foreach (var port in _logPorts.Where(p => p.Value.Next <= now))
                    {
                        port.Value.Next = now.AddSeconds(port.Value.Period);
                        foreach (var message in port.Value.Names.Select(n => encoder?.Encode(n, now)).Where(m => m != null))
                            _files[port.Value.Path].AddRange(message);
                        Resize(port.Value.Path);
                        var epochs = "/par/log/" + port.Key + "/epochs";
                        _params[epochs] = (int.Parse(_params[epochs], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
