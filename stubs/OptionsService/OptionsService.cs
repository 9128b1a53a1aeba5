// A stand-in for the receiver options (OAF) service: a licence server that refuses every request; it issues no option key.
using System;
using System.IO;
using System.Linq;
using System.Text;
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
            _listener = HttpRequest.Listen(port, Answer, "options service");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
        }

        private static void Answer(HttpRequest request, Stream stream)
        {
            HttpRequest.Respond(stream, "200 OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Answer(Encoding.UTF8.GetString(request.Body))));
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
