// A stand-in for the GNSS receiver device: each connection's terminal, and the daisy chain from a terminal to the radio modem on a modem driver's port.
using System.Linq;
using System.Text;
using ModemStandIn;

namespace ReceiverStandIn
{
    public partial class Receiver
    {
        private string _modemText = string.Empty;

        /// <summary>
        /// The radio modem on the port of the modem driver ("/par/modem/X/port").
        /// </summary>
        public RadioModem InnerModem { get; } = new RadioModem();

        /// <summary>
        /// The terminal of a new connection: the first "/dev/tcp/X" that no connection has.
        /// </summary>
        internal string NewTerm()
        {
            lock (_connections)
                return Enumerable.Range('a', 26).Select(c => "/dev/tcp/" + (char)c).First(t => _connections.All(c => c.Term != t));
        }

        /// <summary>
        /// While the terminal's input mode is echo, what it sends goes to its echo port: to the
        /// radio modem when that is a modem driver's port and the driver is off. The modem's
        /// replies come back while its port echoes into the terminal. Null while the terminal
        /// reads commands, else what comes back.
        /// </summary>
        internal string Echo(string term, string data)
        {
            bool back;
            lock (_params)
            {
                if (!_params.TryGetValue("/par" + term + "/imode", out var imode) || imode != "echo") return null;
                _params.TryGetValue("/par" + term + "/echo", out var port);
                var driver = _params.Keys.FirstOrDefault(k => k.StartsWith("/par/modem/") && k.EndsWith("/port") && _params[k] == port);
                if (driver == null || _params[driver.Substring(0, driver.Length - 4) + "mode"] != "off") return string.Empty;
                back = _params.TryGetValue("/par" + port + "/echo", out var echo) && echo == term;
            }
            lock (InnerModem)
            {
                _modemText += data;
                var replies = InnerModem.Feed(ref _modemText);
                return back ? replies : string.Empty;
            }
        }
    }

    internal partial class ReceiverConnection
    {
        internal string Term { get; private set; }

        /// <summary>
        /// "print,/cur/term" gives the connection's own terminal; false for any other command.
        /// </summary>
        private bool ExecuteTerm(string command, string first, string comment)
        {
            if (command != "print" || first != "/cur/term") return false;
            Reply(false, comment, Term);
            return true;
        }

        /// <summary>
        /// Hands what was read to the terminal's echo port; false while the terminal reads commands.
        /// </summary>
        private bool Echo(byte[] buffer, int count)
        {
            var back = _receiver.Echo(Term, Encoding.ASCII.GetString(buffer, 0, count));
            if (back == null) return false;
            if (back.Length > 0) Write(Encoding.ASCII.GetBytes(back), false);
            return true;
        }
    }
}
