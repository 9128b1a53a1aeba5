// A stand-in for the receiver options (OAF) service: a licence server that refuses every request; it issues no option key.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using StandIns;
using System.Xml.Linq;

namespace OptionsService
{
    /// <summary>
    /// Answers the SOAP requests of the options service on 127.0.0.1: LatestOAF with no file
    /// ready, DownloadLatestOAF with no options, each with status access_is_denied
    /// (invalid_machine_id when the request names no computer).
    /// </summary>
    public class Service
    {
        private const string Ns = "http://xml.dravirix.com/schemas/soap/OAFService";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private LoopbackListener _listener;

        public int Port { get; private set; }

        public void Start(int port)
        {
            _listener = new LoopbackListener(port, client => new Thread(() => Serve(client)) { IsBackground = true }.Start(), "options service");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
        }

        /// <summary>
        /// One request per connection: the headers, a body of Content-Length bytes, the reply.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        var b = stream.ReadByte();
                        if (b < 0) return;
                        head.Append((char)b);
                    }
                    var length = head.ToString().Split('\n').Select(l => l.Split(new[] { ':' }, 2))
                        .Where(p => p.Length == 2 && p[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        .Select(p => int.Parse(p[1].Trim())).FirstOrDefault();
                    var body = new byte[length];
                    for (var read = 0; read < length;)
                    {
                        var n = stream.Read(body, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    var reply = Encoding.UTF8.GetBytes(Answer(Encoding.UTF8.GetString(body)));
                    var header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(reply, 0, reply.Length);
                }
                catch (IOException)
                {
                }
            }
        }

        private static string Answer(string request)
        {
            var call = XDocument.Parse(request).Descendants(XName.Get("Body", SoapNs)).Elements().First();
            var machine = (string)call.Element(XName.Get("machine_id", Ns));
            var status = new XElement(XName.Get("status", Ns), string.IsNullOrEmpty(machine) ? "invalid_machine_id" : "access_is_denied");
            var response = call.Name.LocalName == "DownloadLatestOAF1"
                ? new XElement(XName.Get("DownloadLatestOAFResponse", Ns), status)
                : new XElement(XName.Get("LatestOAFResponse", Ns), status, new XElement(XName.Get("ready", Ns), "no"));
            return new XDocument(new XElement(XName.Get("Envelope", SoapNs), new XElement(XName.Get("Body", SoapNs), response))).ToString();
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Argument: the port (0 picks a free one). Prints "PORT n" once listening and runs until
        /// Ctrl+C.
        /// </summary>
        private static int Main(string[] args)
        {
            var service = new Service();
            service.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            return StandInConsole.Run(service.Port, service.Stop);
        }
    }
}
