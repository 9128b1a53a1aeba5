// A stand-in for the GNSS receiver device: one client connection, its commands and message streams.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReceiverStandIn
{
    /// <summary>
    /// Answers print, set, list, em and dm lines (and a bare "%comment%") with RE/ER replies that
    /// carry the sender's comment, and sends the messages ordered with "em,/wrap/ID,..." as
    /// "&gt;&gt;" wrap frames with that ID, and those ordered with "em,,..." unwrapped on this
    /// connection. Other ports stream nothing; log ports record (Files.cs).
    /// </summary>
    internal partial class ReceiverConnection
    {
        private class Ordered
        {
            public string Name;
            public double Period;
            public DateTime Next;
        }

        private readonly Receiver _receiver;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly object _writeLock = new object();
        private readonly Dictionary<byte, List<Ordered>> _channels = new Dictionary<byte, List<Ordered>>();
        private DateTime _lastCommand = DateTime.UtcNow;
        private volatile bool _closed;

        public ReceiverConnection(Receiver receiver, TcpClient client)
        {
            _receiver = receiver;
            _client = client;
            _stream = client.GetStream();
            Term = receiver.NewTerm();
        }

        public void Start()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "receiver read" }.Start();
            new Thread(StreamLoop) { IsBackground = true, Name = "receiver streams" }.Start();
        }

        public void Close()
        {
            if (_closed) return;
            _closed = true;
            _client.Close();
            _receiver.Forget(this);
        }

        private void ReadLoop()
        {
            var buffer = new byte[4096];
            var line = new List<byte>();
            try
            {
                int read;
                while (!_closed && (read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (!_inDtp && Echo(buffer, read)) continue;
                    for (var i = 0; i < read; i++)
                    {
                        if (_inDtp) { DtpByte(buffer[i]); continue; }
                        if (buffer[i] != '\n')
                        {
                            line.Add(buffer[i]);
                            continue;
                        }
                        _lastCommand = DateTime.UtcNow;
                        Execute(Encoding.UTF8.GetString(line.ToArray()).Trim());
                        line.Clear();
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
        }

        private void Execute(string line)
        {
            // Escape sequences such as "#", "##OFF##" and "||" get no answer.
            if (line.Length == 0) return;
            _receiver.Log(line);
            if (line[0] == '#' || line[0] == '|' || _receiver.Silent) return;
            string comment = null;
            var text = line;
            if (line[0] == '%')
            {
                var end = line.IndexOf('%', 1);
                if (end > 0)
                {
                    comment = line.Substring(1, end - 1);
                    text = line.Substring(end + 1).Trim();
                }
            }
            if (text.Length == 0)
            {
                Reply(false, comment, string.Empty);
                return;
            }

            var parts = text.Split(new[] { ',' }, 3);
            var first = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            var second = parts.Length > 2 ? parts[2].Trim() : string.Empty;
            if (ExecuteAction(parts[0].Trim().ToLowerInvariant(), first, second, comment)) return;
            if (ExecuteTerm(parts[0].Trim().ToLowerInvariant(), first, comment)) return;
            switch (parts[0].Trim().ToLowerInvariant())
            {
                case "print":
                    // "print,path:on" lists what is on (e.g. the messages a port outputs).
                    if (first.EndsWith(":on")) first = first.Substring(0, first.Length - 3);
                    if (_receiver.TryGet(first, out var value)) Reply(false, comment, value);
                    else Reply(true, comment, "{1,,unknown parameter}");
                    break;
                case "set":
                    var error = _receiver.TrySet(first, second);
                    Reply(error != null, comment, error ?? string.Empty);
                    break;
                case "list":
                    var list = _receiver.List(first);
                    Reply(list == null, comment, list ?? "{1,,unknown parameter}");
                    break;
                case "em":
                    if (second.Length == 0)
                    {
                        Reply(true, comment, "{2,,wrong 2nd parameter}");
                        break;
                    }
                    Order(WrapId(first), second);
                    _receiver.LogOrder(first, second);
                    Reply(false, comment, string.Empty);
                    break;
                case "dm":
                    Disable(parts.Length > 1 ? first : null, second);
                    _receiver.LogStop(first);
                    Reply(false, comment, string.Empty);
                    break;
                case "get":
                case "put":
                case "remove" when first.StartsWith("\"/log/"):
                    FileCommand(parts[0].Trim().ToLowerInvariant(), first, second, comment);
                    break;
                default:
                    Reply(true, comment, "{0,,unknown command}");
                    break;
            }
        }

        /// <summary>
        /// ID of a "/wrap/ID" port, CurrentPort for none; null for any other port.
        /// </summary>
        private static byte? WrapId(string port)
        {
            const string prefix = "/wrap/";
            if (port.Length == 0) return CurrentPort;
            if (port.StartsWith(prefix) && byte.TryParse(port.Substring(prefix.Length), out var id)) return id;
            return null;
        }

        /// <summary>
        /// "/msg/vendor/{A,B}:period", "/msg/vendor/A:{period,...}" or "A" to names and period
        /// (seconds, 1 when absent).
        /// </summary>
        internal static string[] Messages(string spec, out double period)
        {
            period = 1;
            var depth = 0;
            var colon = -1;
            for (var i = 0; i < spec.Length && colon < 0; i++)
            {
                if (spec[i] == '{') depth++;
                else if (spec[i] == '}') depth--;
                else if (spec[i] == ':' && depth == 0) colon = i;
            }
            var names = colon < 0 ? spec : spec.Substring(0, colon);
            if (colon >= 0)
            {
                var periodText = spec.Substring(colon + 1).Trim('{', '}').Split(',')[0];
                if (double.TryParse(periodText, NumberStyles.Float, CultureInfo.InvariantCulture, out var p) && p > 0)
                    period = Math.Max(p, 0.01);
            }
            var brace = names.IndexOf('{');
            names = brace >= 0 ? names.Substring(brace).Trim('{', '}') : names.Substring(names.LastIndexOf('/') + 1);
            return names.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
        }

        private void Order(byte? id, string spec)
        {
            var names = Messages(spec, out var period);
            if (id == null) return;
            lock (_channels)
            {
                if (!_channels.TryGetValue(id.Value, out var channel)) _channels[id.Value] = channel = new List<Ordered>();
                channel.RemoveAll(o => names.Contains(o.Name));
                var now = DateTime.UtcNow;
                channel.AddRange(names.Select(n => new Ordered { Name = n, Period = period, Next = now }));
            }
        }

        /// <summary>
        /// "dm" stops all, "dm,port" one channel, "dm,,msgs" / "dm,port,msgs" those messages.
        /// </summary>
        private void Disable(string port, string spec)
        {
            lock (_channels)
            {
                if (string.IsNullOrEmpty(port) && spec.Length == 0)
                {
                    _channels.Clear();
                    return;
                }
                var id = string.IsNullOrEmpty(port) ? null : WrapId(port);
                if (!string.IsNullOrEmpty(port) && id == null) return;
                if (spec.Length == 0)
                {
                    if (id != null) _channels.Remove(id.Value);
                    return;
                }
                var names = Messages(spec, out _);
                foreach (var pair in _channels.Where(c => id == null || c.Key == id.Value))
                    pair.Value.RemoveAll(o => names.Contains(o.Name));
            }
        }

        private void StreamLoop()
        {
            while (!_closed)
            {
                Thread.Sleep(5);
                if (_inDtp) continue;
                var now = DateTime.UtcNow;
                if (_receiver.IdleTimeout > TimeSpan.Zero && now - _lastCommand > _receiver.IdleTimeout)
                {
                    Close();
                    return;
                }
                var due = new List<KeyValuePair<byte, string>>();
                lock (_channels)
                {
                    foreach (var channel in _channels)
                        foreach (var o in channel.Value.Where(o => o.Next <= now))
                        {
                            due.Add(new KeyValuePair<byte, string>(channel.Key, o.Name));
                            o.Next = o.Next.AddSeconds(o.Period);
                            if (o.Next <= now) o.Next = now.AddSeconds(o.Period);
                        }
                }
                foreach (var d in due)
                {
                    var message = Encode(d.Value, now);
                    if (message != null) Write(d.Key == CurrentPort ? message : GreisFrames.Wrap(d.Key, message), false);
                }
            }
        }

        /// <summary>
        /// RT ([~~]) and ET ([::]) carry the time of day, RD the date, PG the reference position,
        /// SI, NN, EL, AZ and EC the satellites of "/sim/sky", sP, Sp and ms the spectra (Spectrum.cs),
        /// sj and sa the spoofing reports (Actions.cs); others are not produced.
        /// </summary>
        internal byte[] Encode(string name, DateTime now)
        {
            var tod = BitConverter.GetBytes((uint)now.TimeOfDay.TotalMilliseconds);
            switch (name)
            {
                case "RT":
                    return GreisFrames.Message("~~", tod);
                case "ET":
                    return GreisFrames.Message("::", tod);
                case "PG":
                    _receiver.TryGet("/par/ref/pos//geo", out var geo);
                    var pos = GreisFrames.ParseGeo(geo);
                    return GreisFrames.Message("PG", BitConverter.GetBytes(pos[0]), BitConverter.GetBytes(pos[1]),
                        BitConverter.GetBytes(pos[2]), BitConverter.GetBytes(0.01f), new byte[] { 1 });
                case "RD":
                    return GreisFrames.Message("RD", BitConverter.GetBytes((ushort)now.Year), new[] { (byte)now.Month, (byte)now.Day, (byte)0 });
                case "sP":
                    return _receiver.OldSpectrumMessage();
                case "Sp":
                    return _receiver.NewSpectrumMessage();
                case "ms":
                    return _receiver.RadioScanMessage();
                case "sj":
                case "sa":
                    return _receiver.SpoofMessage(name);
                case "SI":
                case "NN":
                case "EL":
                case "AZ":
                case "EC":
                    return GreisFrames.Message(name, Satellites(name));
                default:
                    return null;
            }
        }

        /// <summary>
        /// One value per satellite of "/sim/sky" ("index:elevation:azimuth:C/N0[:slot]" items): SI
        /// the indexes, EL the elevations, AZ the azimuths in 2-degree units, EC the C/N0, NN the
        /// slots of the GLONASS satellites (indexes 38..70) only.
        /// </summary>
        private byte[] Satellites(string name)
        {
            _receiver.TryGet("/sim/sky", out var sky);
            var sats = (sky ?? string.Empty).Trim('{', '}').Split(',').Where(i => i.Trim().Length > 0)
                .Select(i => i.Split(':').Select(v => int.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray())
                .Where(v => v.Length >= 4).ToArray();
            switch (name)
            {
                case "SI": return sats.Select(v => (byte)v[0]).ToArray();
                case "EL": return sats.Select(v => (byte)(sbyte)v[1]).ToArray();
                case "AZ": return sats.Select(v => (byte)(v[2] / 2)).ToArray();
                case "EC": return sats.Select(v => (byte)v[3]).ToArray();
                default: return sats.Where(v => v[0] >= 38 && v[0] <= 70).Select(v => (byte)(v.Length > 4 ? v[4] : 0)).ToArray();
            }
        }

        private void Reply(bool error, string comment, string text)
        {
            Write(GreisFrames.Reply(error, comment, text), _receiver.SplitReplies);
        }

        private void Write(byte[] bytes, bool split)
        {
            try
            {
                lock (_writeLock)
                {
                    if (split && bytes.Length > 1)
                    {
                        _stream.Write(bytes, 0, bytes.Length / 2);
                        _stream.Flush();
                        Thread.Sleep(30);
                        _stream.Write(bytes, bytes.Length / 2, bytes.Length - bytes.Length / 2);
                    }
                    else
                        _stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Close();
            }
            catch (ObjectDisposedException)
            {
                Close();
            }
        }
    }
}
