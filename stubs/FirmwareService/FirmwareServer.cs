// A stand-in for the firmware and update service (Controllers.Config.FwUri): answers the SOAP firmware lookup and update query with files it serves from its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using StandIns;
using System.Xml.Linq;

namespace FirmwareService
{
    /// <summary>
    /// HTTP on 127.0.0.1. The lookup ("...FirmwareService#URL") gives the newest receiver firmware
    /// in folder/branch/versiontype (e.g. release/stable) whose name starts with the board name;
    /// the update query ("...UpdateService#GetUpdateInfo") the newest version folder in
    /// folder/updates/uuid/mode/version (its one file). "GET /files/path" serves folder/path.
    /// </summary>
    public class FirmwareServer
    {
        private const string FwNs = "http://xml.dravirix.com/schemas/soap/FirmwareService";
        private const string UpdateNs = "http://xml.dravirix.com/schemas/soap/UpdateService";
        private readonly string _folder;
        private LoopbackListener _listener;

        public FirmwareServer(string folder)
        {
            _folder = Path.GetFullPath(folder);
        }

        public int Port { get; private set; }

        /// <summary>
        /// The address to set as FwUri.
        /// </summary>
        public string Url => "http://127.0.0.1:" + Port + "/";

        public void Start(int port)
        {
            _listener = new LoopbackListener(port, client => new Thread(() => Serve(client)) { IsBackground = true, Name = "firmware client" }.Start(), "firmware accept");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = new List<byte>();
                    while (!Encoding.ASCII.GetString(head.ToArray()).EndsWith("\r\n\r\n"))
                    {
                        var b = stream.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var headers = lines.Skip(1).Where(l => l.Contains(':'))
                        .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                    if (headers.TryGetValue("expect", out var expect) && expect.StartsWith("100"))
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    var body = new byte[headers.TryGetValue("content-length", out var length) ? int.Parse(length) : 0];
                    for (var read = 0; read < body.Length;)
                    {
                        var n = stream.Read(body, read, body.Length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    var request = lines[0].Split(' ');
                    headers.TryGetValue("soapaction", out var action);
                    Answer(stream, request[0], Uri.UnescapeDataString(request[1]), (action ?? string.Empty).Trim('"'), body);
                }
                catch (IOException)
                {
                }
            }
        }

        private void Answer(Stream stream, string method, string target, string action, byte[] body)
        {
            if (method == "GET" && target.StartsWith("/files/"))
            {
                var path = Path.GetFullPath(Path.Combine(_folder, target.Substring(7)));
                if (path.StartsWith(_folder + Path.DirectorySeparatorChar) && File.Exists(path))
                    Respond(stream, "200 OK", "application/octet-stream", File.ReadAllBytes(path));
                else
                    Respond(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("no such file"));
                return;
            }
            if (method != "POST")
            {
                Respond(stream, "405 Method Not Allowed", "text/plain", new byte[0]);
                return;
            }
            var xml = XDocument.Parse(Encoding.UTF8.GetString(body));
            string reply;
            if (action == FwNs + "#URL")
            {
                var file = Newest(Files(Value(xml, "Branch"), Value(xml, "VersionType"))
                    .Where(f => Path.GetFileName(f).StartsWith(Value(xml, "BoardName"), StringComparison.OrdinalIgnoreCase)), Path.GetFileNameWithoutExtension);
                reply = "<URLResponse xmlns=\"" + FwNs + "\"><URLResponseBODY><URL>" + (file == null ? string.Empty : SecurityElement.Escape(FileUrl(file))) +
                        "</URL><CredentialsStatus>successful</CredentialsStatus><RequestStatus>" + (file == null ? "failed" : "successful") +
                        "</RequestStatus></URLResponseBODY></URLResponse>";
            }
            else if (action == UpdateNs + "#GetUpdateInfo")
            {
                var application = Path.Combine(_folder, "updates", Value(xml, "uuid"));
                var modeFolder = Path.Combine(application, Value(xml, "mode"));
                var version = Newest(Directory.Exists(modeFolder) ? Directory.GetDirectories(modeFolder).Where(d => Directory.GetFiles(d).Any()) : new string[0], Path.GetFileName);
                var file = version == null ? null : Directory.GetFiles(version).First();
                var status = !Directory.Exists(application) ? "unknownapplication" : file == null ? "noupdate" : "newversion";
                reply = "<GetUpdateInfoResponse xmlns=\"" + UpdateNs + "\"><UpdateInfo><Status>" + status + "</Status>" +
                        (file == null ? string.Empty : "<Version>" + SecurityElement.Escape(Path.GetFileName(version)) + "</Version><ShortComment>" +
                         SecurityElement.Escape(Path.GetFileName(file)) + "</ShortComment><DownloadUri>" + SecurityElement.Escape(FileUrl(file)) + "</DownloadUri>") +
                        "</UpdateInfo></GetUpdateInfoResponse>";
            }
            else
            {
                Respond(stream, "500 Internal Server Error", "text/plain", Encoding.ASCII.GetBytes("unknown action " + action));
                return;
            }
            Respond(stream, "200 OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                reply + "</soap:Body></soap:Envelope>"));
        }

        /// <summary>
        /// The text of the first element of that local name; empty when there is none.
        /// </summary>
        private static string Value(XDocument xml, string name)
        {
            return xml.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value.Trim() ?? string.Empty;
        }

        private IEnumerable<string> Files(string branch, string versionType)
        {
            var folder = Path.Combine(_folder, branch.ToLowerInvariant(), versionType.ToLowerInvariant());
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        /// <summary>
        /// The item whose key has the highest version (its numbers compared in order); null when none.
        /// </summary>
        private static string Newest(IEnumerable<string> items, Func<string, string> key)
        {
            return items.OrderByDescending(i => string.Concat(Regex.Matches(key(i), @"\d+").Cast<Match>().Select(m => m.Value.PadLeft(10, '0')))).FirstOrDefault();
        }

        private string FileUrl(string path)
        {
            return Url + "files/" + string.Join("/", path.Substring(_folder.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
        }

        private static void Respond(Stream stream, string status, string type, byte[] body)
        {
            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length +
                                                  "\r\nConnection: close\r\n\r\n"));
            Write(stream, body);
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
