// A stand-in for the firmware and update service (Controllers.Config.FwUri): answers the SOAP firmware lookup and update query with files it serves from its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using StandIns;
using System.Xml.Linq;

namespace FirmwareService
{
    /// <summary>
    /// HTTP on 127.0.0.1. The lookup ("...FirmwareService#URL") gives the newest receiver firmware
    /// in folder/branch/versiontype (e.g. release/stable) for the board, ranked by the version in its name;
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
            _listener = HttpRequest.Listen(port, Answer, "firmware service");
            Port = _listener.Port;
        }

        public void Stop()
        {
            _listener?.Stop();
        }

        private void Answer(HttpRequest request, Stream stream)
        {
            if (request.Method == "GET" && request.Target.StartsWith("/files/"))
            {
                var path = Path.GetFullPath(Path.Combine(_folder, request.Target.Substring(7)));
                if (path.StartsWith(_folder + Path.DirectorySeparatorChar) && File.Exists(path))
                    HttpRequest.Respond(stream, "200 OK", "application/octet-stream", File.ReadAllBytes(path));
                else
                    HttpRequest.Respond(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("no such file"));
                return;
            }
            if (request.Method != "POST")
            {
                HttpRequest.Respond(stream, "405 Method Not Allowed", "text/plain", new byte[0]);
                return;
            }
            request.Headers.TryGetValue("soapaction", out var action);
            action = (action ?? string.Empty).Trim('"');
            var xml = XDocument.Parse(Encoding.UTF8.GetString(request.Body));
            string reply;
            if (action == FwNs + "#URL")
            {
                var file = Newest(Files(Value(xml, "Branch"), Value(xml, "VersionType"))
                    .Where(f => ForBoard(Path.GetFileName(f), Value(xml, "BoardName"))), f => FileVersion.Match(Path.GetFileNameWithoutExtension(f)).Value);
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
                HttpRequest.Respond(stream, "500 Internal Server Error", "text/plain", Encoding.ASCII.GetBytes("unknown action " + action));
                return;
            }
            HttpRequest.Respond(stream, "200 OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(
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
        /// Whether a firmware file is for that board, as the program's board-name check takes it:
        /// "triumph" files start with "triumph1", an "...hda" board's with the part before "hda",
        /// any other's with the board name.
        /// </summary>
        private static bool ForBoard(string fileName, string board)
        {
            var hda = board.IndexOf("hda", StringComparison.OrdinalIgnoreCase);
            var prefix = board.Equals("triumph", StringComparison.OrdinalIgnoreCase) ? board + "1" : hda >= 0 ? board.Substring(0, hda) : board;
            return fileName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The version in a firmware file's name, the last "-x.y.z" or "_x_y_z".
        /// </summary>
        private static readonly Regex FileVersion = new Regex(@"-\d+\.\d+\.\d+|_\d+_\d+_\d+", RegexOptions.RightToLeft);

        /// <summary>
        /// The item whose key (a version) is the highest, its numbers compared in order; null when none.
        /// </summary>
        private static string Newest(IEnumerable<string> items, Func<string, string> key)
        {
            return items.OrderByDescending(i => string.Concat(Regex.Matches(key(i), @"\d+").Cast<Match>().Select(m => m.Value.PadLeft(10, '0')))).FirstOrDefault();
        }

        private string FileUrl(string path)
        {
            return Url + "files/" + string.Join("/", path.Substring(_folder.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
        }
    }
}
