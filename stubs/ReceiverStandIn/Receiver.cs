// A stand-in for the GNSS receiver device: listens on 127.0.0.1 and answers GREIS commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using StandIns;

namespace ReceiverStandIn
{
    /// <summary>
    /// The receiver: a parameter store shared by all connections, and a TCP listener that gives
    /// each client its own <see cref="ReceiverConnection"/>.
    /// </summary>
    public partial class Receiver
    {
        private readonly Dictionary<string, string> _params = new Dictionary<string, string>();
        private readonly HashSet<string> _readOnly = new HashSet<string>();
        private readonly List<ReceiverConnection> _connections = new List<ReceiverConnection>();
        private readonly List<string> _commands = new List<string>();
        private LoopbackListener _listener;

        /// <summary>
        /// Reads the store from paramsFile (default: params.txt beside the program).
        /// </summary>
        public Receiver(string paramsFile = null)
        {
            paramsFile = paramsFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "params.txt");
            foreach (var raw in File.ReadAllLines(paramsFile))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var readOnly = line.StartsWith("ro ");
                if (readOnly) line = line.Substring(3).Trim();
                var space = line.IndexOf(' ');
                var path = space < 0 ? line : line.Substring(0, space);
                _params[path] = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                if (readOnly) _readOnly.Add(path);
            }
            _defaults = new Dictionary<string, string>(_params);
        }

        public int Port { get; private set; }

        /// <summary>
        /// A connection that sends no command for this long is closed (zero: never).
        /// </summary>
        public TimeSpan IdleTimeout { get; set; }

        /// <summary>
        /// Writes each reply in two parts with a pause between, as a slow link would.
        /// </summary>
        public bool SplitReplies { get; set; }

        /// <summary>
        /// Reads (and logs) commands but answers none, as a receiver that has stopped talking.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Every command line received so far, from all connections, in order.
        /// </summary>
        public string[] Commands
        {
            get { lock (_commands) return _commands.ToArray(); }
        }

        internal void Log(string command)
        {
            lock (_commands) _commands.Add(command);
        }

        public void Start(int port)
        {
            _listener = new LoopbackListener(port, Accept, "receiver accept");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
            List<ReceiverConnection> connections;
            lock (_connections) connections = _connections.ToList();
            foreach (var connection in connections) connection.Close();
        }

        private void Accept(TcpClient client)
        {
            var connection = new ReceiverConnection(this, client);
            lock (_connections) _connections.Add(connection);
            connection.Start();
        }

        internal void Forget(ReceiverConnection connection)
        {
            lock (_connections) _connections.Remove(connection);
        }

        /// <summary>
        /// Value of a parameter; false when there is none.
        /// </summary>
        public bool TryGet(string path, out string value)
        {
            lock (_params)
            {
                UpdateCalibrations();
                return _params.TryGetValue(path, out value);
            }
        }

        /// <summary>
        /// Null on success, else the GREIS error body. An option ("/par/opt/...") is a licence:
        /// no set of one is taken, whatever params.txt says. A quoted value ("name", "") is
        /// stored as its content.
        /// </summary>
        internal string TrySet(string path, string value)
        {
            lock (_params)
            {
                if (!_params.ContainsKey(path)) return "{1,,unknown parameter}";
                if (_readOnly.Contains(path) || path.StartsWith("/par/opt/")) return "{2,,read only parameter}";
                if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                var error = SetCalibration(path, ref value) ?? SetAction(path, ref value);
                if (error != null) return error;
                _params[path] = value;
                if (path == "/par/spectr/start") _spectrumStep = 0;
                return null;
            }
        }

        /// <summary>
        /// Names of the parameters directly under path, as "{a,b}"; null when there are none.
        /// </summary>
        internal string List(string path)
        {
            var prefix = path.TrimEnd('/') + "/";
            lock (_params)
            {
                var names = _params.Keys.Where(k => k.StartsWith(prefix))
                    .Select(k => k.Substring(prefix.Length).Split('/')[0])
                    .Distinct().ToList();
                if (names.Count == 0) return _params.TryGetValue(path, out var value) ? value : null;
                return "{" + string.Join(",", names) + "}";
            }
        }
    }
}
