// A stand-in for the AW radio modem device: listens on 127.0.0.1 and answers the AT commands of its command mode.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using StandIns;

namespace ModemStandIn
{
    /// <summary>
    /// The modem: "+++" switches it to command mode, where it answers "AT+..." lines from its
    /// settings (Bluetooth on/off, PIN, master, destination address, pairing, data port and its
    /// Bluetooth data directions), until "AT+EXIT" sends it back to passing data, which it drops.
    /// </summary>
    public class RadioModem
    {
        /// <summary>Bluetooth address of no device.</summary>
        public const string EmptyAddr = "000000000000";

        /// <summary>
        /// The values each setting takes; "AT+NAME=value" with any other value is refused.
        /// </summary>
        private static readonly Dictionary<string, Regex> Allowed = new Dictionary<string, Regex>
        {
            {"BT", new Regex("^(ON|OFF)$")},
            {"BTPIN", new Regex("^[0-9]{4}$")},
            {"MASTER", new Regex("^(ON|OFF)$")},
            {"DSTADDR", new Regex("^[0-9A-F]{12}$")},
            {"BTPAIR", new Regex("^(YES|NO)$")},
            {"PORTDATA", new Regex("^(UART|USB|BT)$")},
            {"DPORTDATA", new Regex("^(ARX|ATX),(ON|OFF)$")}
        };

        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>
        {
            {"BT", "OFF"}, {"BTPIN", "0000"}, {"MASTER", "OFF"}, {"DSTADDR", EmptyAddr}, {"BTPAIR", "NO"},
            {"PORTDATA", "UART"}, {"DPORTDATA ARX", "OFF"}, {"DPORTDATA ATX", "OFF"}
        };

        private readonly List<string> _commands = new List<string>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private Dictionary<string, string> _saved;
        private LoopbackListener _listener;

        public RadioModem()
        {
            _saved = new Dictionary<string, string>(_settings);
        }

        public string Name { get; set; } = "AW-6";

        public string OwnAddress { get; set; } = "00:11:22:33:44:55";

        public int Port { get; private set; }

        public bool CommandMode { get; private set; }

        /// <summary>
        /// Every command received so far, in order.
        /// </summary>
        public string[] Commands
        {
            get { lock (_commands) return _commands.ToArray(); }
        }

        /// <summary>
        /// A setting as it is now, or (saved) as AT+SAVE stored it.
        /// </summary>
        public string Setting(string name, bool saved = false)
        {
            lock (_settings) return (saved ? _saved : _settings)[name];
        }

        public void Start(int port)
        {
            _listener = new LoopbackListener(port, client =>
            {
                lock (_clients) _clients.Add(client);
                new Thread(() => Serve(client)) {IsBackground = true, Name = "modem link"}.Start();
            }, "modem accept");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
            lock (_clients)
            {
                foreach (var client in _clients) client.Close();
                _clients.Clear();
            }
        }

        /// <summary>
        /// Reads the link: in data mode only "+++" counts, in command mode each line is a command.
        /// </summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var text = string.Empty;
                    var buffer = new byte[512];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        text += Encoding.ASCII.GetString(buffer, 0, read);
                        var bytes = Encoding.ASCII.GetBytes(Feed(ref text));
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is ObjectDisposedException || ex is SocketException)
            {
                // Link closed.
            }
            lock (_clients) _clients.Remove(client);
        }

        /// <summary>
        /// The replies to the commands the text holds; text keeps what is not a command yet. A
        /// link to the modem (its own TCP port, or a receiver's port passing a terminal through)
        /// hands it what it reads.
        /// </summary>
        public string Feed(ref string text)
        {
            var answers = new StringBuilder();
            string command;
            while ((command = NextCommand(ref text)) != null) answers.Append(Answer(command));
            return answers.ToString();
        }

        /// <summary>
        /// Takes the next command off the text; null when it holds none yet. Data before an
        /// escape is dropped, as the modem would send it over the radio.
        /// </summary>
        private string NextCommand(ref string text)
        {
            var escape = text.IndexOf("+++", StringComparison.Ordinal);
            if (!CommandMode)
            {
                if (escape < 0)
                {
                    text = text.EndsWith("++") ? "++" : text.EndsWith("+") ? "+" : string.Empty;
                    return null;
                }
                text = text.Substring(escape + 3);
                return "+++";
            }
            var end = text.IndexOfAny(new[] {'\r', '\n'});
            if (escape >= 0 && (end < 0 || escape < end))
            {
                text = text.Substring(escape + 3);
                return "+++";
            }
            if (end < 0) return null;
            var line = text.Substring(0, end).Trim();
            text = text.Substring(end + 1);
            return line.Length == 0 ? NextCommand(ref text) : line;
        }

        /// <summary>
        /// The reply to a command, from the modem's state; null for none.
        /// </summary>
        internal string Answer(string command)
        {
            lock (_commands) _commands.Add(command);
            lock (_settings)
            {
                if (command == "+++")
                {
                    CommandMode = true;
                    return "OK\r\n";
                }
                if (!command.StartsWith("AT+", StringComparison.Ordinal)) return "ERROR\r\n";
                var body = command.Substring(3).ToUpperInvariant();
                switch (body)
                {
                    case "EXIT":
                        CommandMode = false;
                        return "OK\r\n";
                    case "INFO":
                        return "+INFO " + Name + "\r\nBT ADDR " + OwnAddress + "\r\nOK\r\n";
                    case "SAVE":
                        _saved = new Dictionary<string, string>(_settings);
                        return "OK\r\n";
                }
                if (body.EndsWith("?"))
                {
                    var name = body.TrimEnd('?');
                    return _settings.TryGetValue(name, out var value) ? "+" + name + " " + value + "\r\nOK\r\n" : "ERROR\r\n";
                }
                var eq = body.IndexOf('=');
                if (eq < 0 || !Allowed.TryGetValue(body.Substring(0, eq), out var allowed)) return "ERROR\r\n";
                var key = body.Substring(0, eq);
                var text = body.Substring(eq + 1);
                if (!allowed.IsMatch(text)) return "ERROR\r\n";
                if (key == "DPORTDATA")
                {
                    var parts = text.Split(',');
                    key += " " + parts[0];
                    text = parts[1];
                }
                _settings[key] = text;
                // Bluetooth on: a master with a destination connects to it, then reports done.
                if (key == "BT" && text == "ON")
                {
                    var dest = _settings["DSTADDR"];
                    return _settings["MASTER"] == "ON" && dest != EmptyAddr ? "+BT CONNECT " + dest + "\r\nDONE\r\n" : "DONE\r\n";
                }
                return "OK\r\n";
            }
        }
    }
}
