using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Controllers;
using FwService;
using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    [Collection("FwUri")]
    public class WebFwUpdaterTests
    {
        private const string Ns = "http://xml.dravirix.com/schemas/soap/UpdateService";

        private static string SoapReply(string status)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                   "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                   "<GetUpdateInfoResponse xmlns=\"" + Ns + "\"><UpdateInfo>" +
                   "<Status>" + status + "</Status><Version>1.2.3.4</Version>" +
                   "<ShortComment>TRIUMPH_mdm_1_2_ID7_BF1_1_2_3.zip</ShortComment>" +
                   "<DownloadUri>http://127.0.0.1/fw.zip</DownloadUri>" +
                   "</UpdateInfo></GetUpdateInfoResponse></soap:Body></soap:Envelope>";
        }

        /// <summary>
        /// Runs CheckFwFromInternet against a one-request SOAP peer set as Config.FwUri (restored
        /// after); returns the result or exception and the request text the peer saw.
        /// </summary>
        private static Tuple<FwUpdateInfo, Exception, string> Check(string status)
        {
            var old = Config.Instance.FwUri;
            using (var peer = new HttpPeer())
            {
                var seen = peer.ServeOnceAsync("text/xml; charset=utf-8", Encoding.UTF8.GetBytes(SoapReply(status)), false);
                Config.Instance.FwUri = peer.Url;
                try
                {
                    var info = WebFwUpdater.CheckFwFromInternet("11111111-2222-3333-4444-555555555555", mode.development);
                    return Tuple.Create(info, (Exception)null, seen.Result);
                }
                catch (Exception ex)
                {
                    return Tuple.Create((FwUpdateInfo)null, ex, seen.Result);
                }
                finally
                {
                    Config.Instance.FwUri = old;
                }
            }
        }

        [Fact]
        public void NewVersionComesBackAsReleaseToDownload()
        {
            var res = Check("newversion");

            Assert.Null(res.Item2);
            Assert.Equal(new Version(1, 2, 3, 4), res.Item1.Version);
            Assert.Equal("TRIUMPH_mdm_1_2_ID7_BF1_1_2_3.zip", res.Item1.ShortComment);
            Assert.Equal("http://127.0.0.1/fw.zip", res.Item1.DownloadUri);
            Assert.Contains(Ns + "#GetUpdateInfo", res.Item3);
            Assert.Contains(">11111111-2222-3333-4444-555555555555</uuid>", res.Item3);
            Assert.Contains(">development</mode>", res.Item3);
        }

        [Theory]
        [InlineData("noupdate")]
        [InlineData("unknownapplication")]
        public void NoReleaseIsAnError(string status)
        {
            Assert.IsType<InvalidOperationException>(Check(status).Item2);
        }

        [Fact]
        public async Task DownloadWritesTheFileAndReportsProgress()
        {
            var data = new byte[100000];
            new Random(1).NextBytes(data);
            var path = Path.GetTempFileName();
            var state = new ActivityState();
            var highest = 0;
            state.PropertyChanged += (s, e) => { if (e.PropertyName == "Progress") highest = Math.Max(highest, state.Progress); };
            try
            {
                using (var peer = new HttpPeer())
                {
                    var served = peer.ServeOnceAsync("application/zip", data, false);
                    var res = await WebFwUpdater.DownloadFirmware(peer.Url + "/fw.zip", path, state);
                    await served;

                    Assert.Equal(OperationResult.Success, res);
                    Assert.Equal(data, File.ReadAllBytes(path));
                    // Progress events are posted, so they may land after the await and out of order.
                    Assert.True(SpinWait.SpinUntil(() => highest == 100, 2000));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task DownloadStopsWhenCanceled()
        {
            var path = Path.GetTempFileName();
            var state = new ActivityState();
            try
            {
                using (var peer = new HttpPeer())
                {
                    // The peer promises more than it sends, so only the cancel ends the download.
                    var served = peer.ServeOnceAsync("application/zip", new byte[1000], true);
                    var download = WebFwUpdater.DownloadFirmware(peer.Url + "/fw.zip", path, state);
                    await Task.Delay(300);
                    state.IsDownloadingCanceled = true;

                    Assert.Same(download, await Task.WhenAny(download, Task.Delay(10000)));
                    Assert.Equal(OperationResult.Cancel, download.Result);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Answers one HTTP request on 127.0.0.1 with the given body.
        /// </summary>
        private sealed class HttpPeer : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public HttpPeer()
            {
                _listener.Start();
            }

            public string Url
            {
                get { return "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port; }
            }

            /// <summary>
            /// Returns the request text; with hold the length announced is larger than the body
            /// and the connection stays open until the client drops it.
            /// </summary>
            public async Task<string> ServeOnceAsync(string contentType, byte[] body, bool hold)
            {
                using (var client = await _listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    var request = new StringBuilder();
                    var buf = new byte[8192];
                    int length = -1;
                    while (true)
                    {
                        var n = await stream.ReadAsync(buf, 0, buf.Length);
                        if (n == 0) break;
                        request.Append(Encoding.UTF8.GetString(buf, 0, n));
                        var text = request.ToString();
                        var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (end < 0) continue;
                        if (length < 0)
                        {
                            length = 0;
                            foreach (var line in text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None))
                                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                    length = int.Parse(line.Substring(15).Trim());
                        }
                        if (Encoding.UTF8.GetByteCount(text.Substring(end + 4)) >= length) break;
                    }

                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + contentType +
                        "\r\nContent-Length: " + (hold ? body.Length * 100 : body.Length) + "\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length);
                    await stream.WriteAsync(body, 0, body.Length);
                    if (hold)
                    {
                        try
                        {
                            while (await stream.ReadAsync(buf, 0, buf.Length) > 0) { }
                        }
                        catch (IOException)
                        {
                        }
                    }
                    return request.ToString();
                }
            }

            public void Dispose()
            {
                _listener.Stop();
            }
        }
    }
}
