// A stand-in for the GNSS receiver device: init commands, resets, message-set edits, the inner modem and the spoofing reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace ReceiverStandIn
{
    public partial class Receiver
    {
        private static readonly Regex _msgValue = new Regex(@"^\{([\d.]+),([\d.]+),(\d+),0x([0-9A-Fa-f]*)\}$");
        private static readonly Regex _modemMode = new Regex(@"^/par/modem/(\w)/mode$");
        private static readonly Regex _fwDotted = new Regex(@"-(\d+)\.(\d+)\.(\d+)");
        private static readonly Regex _fwUnderscored = new Regex(@"_(\d+)_(\d+)_(\d+)");
        private const int FirmwareWait = 300, RebootTime = 500;
        private Dictionary<string, string> _defaults;
        private int _spoofSlot;
        private Timer _reboot;
        private string _firmware;

        /// <summary>
        /// Number of restarts ("set,/par/reset,yes" and NVRAM clears) so far.
        /// </summary>
        public int Restarts { get; private set; }

        /// <summary>
        /// Reset switches: a set to "yes" (/par/reset) or "on" (the others) runs the reset and
        /// the switch reads back "no"/"off"; the receiver reset stops every message output. A
        /// modem driver's mode sets its state (off, scan, else ready); the LNA gain is a whole
        /// number of dB. Null when path is none of these or the value is taken; else the error.
        /// </summary>
        private string SetAction(string path, ref string value)
        {
            if (path == "/par/lna/gain" && !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)) return "{2,,wrong value}";
            var mode = _modemMode.Match(path);
            if (mode.Success && _params.ContainsKey("/par/modem/" + mode.Groups[1].Value + "/state"))
                _params["/par/modem/" + mode.Groups[1].Value + "/state"] = value == "off" || value == "scan" ? value : "ready";
            if (!path.EndsWith("/reset") && !path.EndsWith("/scan/init")) return null;
            var idle = _defaults[path];
            var run = idle == "no" ? "yes" : "on";
            if (value != run && value != idle) return "{2,,wrong value}";
            if (value == run && path == "/par/reset") Restart();
            value = idle;
            return null;
        }

        /// <summary>
        /// "init,path": /par/ sets the writable parameters back to their defaults, /dev/nvm/a
        /// does that and restarts, /dev/blk/a stops the log ports and deletes every file of /log
        /// with its content, a list parameter is emptied and "/msg/SET/" gets the set's default
        /// messages. Null, or the error.
        /// </summary>
        internal string Init(string path)
        {
            lock (_params)
            {
                switch (path)
                {
                    case "/par/":
                    case "/dev/nvm/a":
                        foreach (var key in _defaults.Keys.Where(k => k.StartsWith("/par/") && !_readOnly.Contains(k)))
                            _params[key] = _defaults[key];
                        if (path == "/dev/nvm/a") Restart();
                        return null;
                    case "/dev/blk/a":
                        foreach (var port in _logPorts.Keys.ToList()) LogStop("/dev/log/" + port);
                        foreach (var file in _params.Keys.Where(k => k.StartsWith("/log/")).ToList())
                        {
                            _params.Remove(file);
                            _files.Remove(file);
                        }
                        foreach (var log in _params.Keys.Where(k => k.StartsWith("/par/log/") && k.EndsWith("/name")).ToList())
                            _params[log] = string.Empty;
                        return null;
                }
                var set = path.TrimEnd('/');
                if (path.EndsWith("/list") && _params.ContainsKey(path)) _params[path] = "{}";
                else if (path.StartsWith("/msg/") && path.EndsWith("/") && _defaults.ContainsKey(set)) _params[set] = _defaults[set];
                else return "{1,,unknown parameter}";
                return null;
            }
        }

        /// <summary>
        /// "create" and "remove" of "/msg/SET/type/id" and "set,/msg/SET/type/id,{rate,phase,
        /// count,0xflags}" edit the entries of the set parameter "/msg/SET" ("{type/id={...},...}").
        /// Null when path is no such entry's; "" when done; else the error.
        /// </summary>
        internal string EditMessageSet(string command, string path, string value)
        {
            var slash = path.StartsWith("/msg/") ? path.IndexOf('/', 5) : -1;
            if (slash < 0) return null;
            var set = path.Substring(0, slash);
            var name = path.Substring(slash + 1);
            lock (_params)
            {
                if (!_params.TryGetValue(set, out var text) || _readOnly.Contains(set)) return null;
                var entries = Regex.Matches(text, @"([^{},=]+)=(\{[^}]*\})").Cast<Match>()
                    .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value)).ToList();
                var index = entries.FindIndex(e => e.Key == name);
                switch (command)
                {
                    case "create":
                        if (index >= 0) return "{3,,already exists}";
                        entries.Add(new KeyValuePair<string, string>(name, "{1.00,0.00,0,0x0}"));
                        break;
                    case "remove":
                        if (index < 0) return "{1,,unknown parameter}";
                        entries.RemoveAt(index);
                        break;
                    case "set":
                        var m = _msgValue.Match(value.Replace(" ", string.Empty));
                        if (index < 0) return "{1,,unknown parameter}";
                        if (!m.Success || double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) <= 0) return "{2,,wrong value}";
                        var flags = m.Groups[4].Value.Length == 0 ? 0 : Convert.ToInt32(m.Groups[4].Value, 16);
                        entries[index] = new KeyValuePair<string, string>(name, string.Format(CultureInfo.InvariantCulture, "{{{0:0.00},{1:0.00},{2},0x{3:X}}}",
                            double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[3].Value), flags));
                        break;
                    default:
                        return null;
                }
                _params[set] = "{" + string.Join(",", entries.Select(e => e.Key + "=" + e.Value)) + "}";
                return string.Empty;
            }
        }

        /// <summary>
        /// The receiver starts again: no connection keeps the messages it ordered.
        /// </summary>
        private void Restart()
        {
            Restarts++;
            List<ReceiverConnection> connections;
            lock (_connections) connections = _connections.ToList();
            foreach (var connection in connections) connection.StopStreams();
        }

        /// <summary>
        /// A firmware file taken in /upgrade: once no other follows for FirmwareWait ms, the
        /// receiver restarts with it. Its name's version ("-3.9.10", else "_3_9_10", as the
        /// program reads firmware names) is then the receiver's ("/par/rcv/ver/main").
        /// </summary>
        private void TakeFirmware(string path)
        {
            var version = _fwDotted.Match(path);
            if (!version.Success) version = _fwUnderscored.Match(path);
            if (version.Success) _firmware = string.Join(".", version.Groups.Cast<Group>().Skip(1).Select(g => g.Value));
            if (_reboot == null) _reboot = new Timer(_ => Reboot());
            _reboot.Change(FirmwareWait, Timeout.Infinite);
        }

        /// <summary>
        /// A put to /upgrade holds the restart until its file is taken.
        /// </summary>
        internal void HoldReboot()
        {
            lock (_params) _reboot?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Every connection closes; the receiver listens again on its port RebootTime ms later.
        /// </summary>
        private void Reboot()
        {
            Stop();
            Thread.Sleep(RebootTime);
            lock (_params)
                if (_firmware != null) _params["/par/rcv/ver/main"] = _firmware;
            Start(Port);
        }

        /// <summary>
        /// While "/par/spoof/mode" is on: "sj" (system, slot, satellites, spoofed, noise mean and
        /// deviation, then per satellite its index, main and second peak and range shift) and
        /// "sa" (system, slot, spoofed count, noise sigma and mean, then per satellite its index,
        /// state and two peaks) over the satellites of "/sim/sky"; those in "/sim/spoof" show a
        /// second peak. The slot steps 0..5 with each report; the noise follows the LNA gain.
        /// </summary>
        internal byte[] SpoofMessage(string name)
        {
            string[] sky, spoofed;
            int gain;
            lock (_params)
            {
                if (!_params.TryGetValue("/par/spoof/mode", out var mode) || mode != "on") return null;
                sky = _params["/sim/sky"].Trim('{', '}').Split(',');
                spoofed = _params["/sim/spoof"].Trim('{', '}').Split(',');
                int.TryParse(_params["/par/lna/gain"], NumberStyles.Integer, CultureInfo.InvariantCulture, out gain);
            }
            var sats = sky.Select(s => s.Split(':').Select(v => int.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray())
                .Select(v => new { Index = v[0], Cn0 = v[3], Spoofed = spoofed.Contains(v[0].ToString(CultureInfo.InvariantCulture)) }).ToArray();
            var slot = (byte)(_spoofSlot++ % 6);
            var noise = (short)(100 + gain);
            var bad = (short)sats.Count(s => s.Spoofed);
            if (name == "sj")
                return GreisFrames.Message("sj", new byte[] { 2, slot }, BitConverter.GetBytes((short)sats.Length), BitConverter.GetBytes(bad),
                    BitConverter.GetBytes(noise), BitConverter.GetBytes((short)5),
                    sats.SelectMany(s => BitConverter.GetBytes((short)s.Index).Concat(BitConverter.GetBytes((short)(s.Cn0 * 100)))
                        .Concat(BitConverter.GetBytes((short)(s.Spoofed ? s.Cn0 * 80 : 0))).Concat(BitConverter.GetBytes(s.Spoofed ? 1500 : 0))).ToArray());
            return GreisFrames.Message("sa", new byte[] { 2, slot, (byte)bad, 5 }, BitConverter.GetBytes((ushort)noise),
                sats.SelectMany(s => new[] { (byte)s.Index, (byte)(s.Spoofed ? 1 : 0) }.Concat(BitConverter.GetBytes((ushort)(s.Cn0 * 100)))
                    .Concat(BitConverter.GetBytes((ushort)(s.Spoofed ? s.Cn0 * 80 : 0)))).ToArray());
        }
    }

    internal partial class ReceiverConnection
    {
        /// <summary>
        /// Messages ordered on the connection's own port ("em,,msgs") go out unwrapped under
        /// this channel id.
        /// </summary>
        private const byte CurrentPort = 0;

        /// <summary>
        /// "init" and the message-set edits; false for any other command.
        /// </summary>
        private bool ExecuteAction(string command, string first, string second, string comment)
        {
            var error = command == "init" ? _receiver.Init(first) ?? string.Empty : _receiver.EditMessageSet(command, first, second);
            if (error == null) return false;
            Reply(error.Length > 0, comment, error);
            return true;
        }

        internal void StopStreams()
        {
            lock (_channels) _channels.Clear();
        }
    }
}
