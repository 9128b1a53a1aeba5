using System.IO;
using System.Threading.Tasks;
using Communication;
using Controllers;
using Controllers.Receiver;
using FirmwareService;
using Gnss;
using ICSharpCode.SharpZipLib.Zip;
using NetInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// In the collection of the other tests that set Config.FwUri, so none runs beside it.
    /// </summary>
    [Collection("FwUri")]
    public class FirmwareFromWebTests
    {
        /// <summary>
        /// The receiver menu's firmware from the web: the lookup at Config.FwUri (the firmware
        /// stand-in) names the newest release for the board (a TRIUMPH takes TRIUMPH1 files, not
        /// another board's that starts alike), GnssViewModel downloads it, and its files,
        /// unzipped and checked as FwUploader does, are put to the receiver. It restarts, and the
        /// channel comes back after FwUploader's RestoreDelay, with the new version.
        /// </summary>
        [Fact]
        public async Task FirmwareFromTheWebRestartsTheReceiverWithIt()
        {
            var standIn = GnssTests.StandInLink.NewStandIn("ro /par/rcv/ver/board TRIUMPH_10", "ro /par/rcv/ver/hw 121");
            standIn.Start(0);
            using (var ui = new ConnectionTests.UiThread())
            using (var temp = new TempFolder())
            {
                var main = ConnectionTests.Main(ConnectionProtocolType.GNSS);
                var channel = ConnectionTests.TcpChannel(main, standIn.Port);
                var connecting = ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var model = await ConnectionTests.WaitFor(() => main.CurrentDevice as GnssViewModel);
                var session = await ConnectionTests.WaitFor(() => channel.Session);
                await model.Init();
                var image = new byte[3000];
                image[13] = 121;
                Directory.CreateDirectory(temp.File("release/stable"));
                foreach (var name in new[] { "TRIUMPH2-3.9.10", "TRIUMPH1-3.9.7", "TRIUMPH1-3.9.12" })
                    using (var zip = new ZipOutputStream(File.Create(temp.File("release/stable/" + name + ".zip"))))
                    {
                        zip.PutNextEntry(new ZipEntry(name + "/1_" + name + ".ldr"));
                        zip.Write(image, 0, image.Length);
                    }
                var server = new FirmwareServer(temp.Path);
                server.Start(0);
                var old = Config.Instance.FwUri;
                Config.Instance.FwUri = server.Url;
                try
                {
                    var uri = FwUploadUtils.GetFirmwareUrl(model.Model, model.Serial, model.Id, model.Board, model.Revision, true, true);
                    Assert.EndsWith("/TRIUMPH1-3.9.12.zip", uri);
                    Assert.Equal(OperationResult.Success, await model.DownloadFw(uri, temp.File("fw.zip")));
                    ZipUtilities.ExtractZipFile(temp.File("fw.zip"), string.Empty, temp.File("fw"));
                    var files = FwUtilities.GetSortedFileList(temp.File("fw/TRIUMPH1-3.9.12"));
                    Assert.True(FwUtilities.CheckFwFilesForHw(files, model.Hw));

                    model.RestoreDelay = 2000;
                    Assert.Equal(OperationResult.Success, await model.UpdateFw(files.ToArray(), null));
                    await ConnectionTests.WaitFor(() => channel.Session == session ? null : channel.Session);
                    await model.Init();
                    Assert.Equal("3.9.12", model.FWVersion);
                    await channel.CloseAsync();
                    await ConnectionTests.Finished(connecting);
                }
                finally
                {
                    Config.Instance.FwUri = old;
                    server.Stop();
                    standIn.Stop();
                }
            }
        }

        /// <summary>
        /// The firmware named by the file is the one installed only when its whole version is the
        /// receiver's, not when the receiver's version is a part of another.
        /// </summary>
        [Theory]
        [InlineData("TRIUMPH1_3_9_12", true)]
        [InlineData("TRIUMPH1-3.9.120", false)]
        [InlineData("TRIUMPH1-13.9.12", false)]
        public void FirmwareIsUpToDateOnlyForTheWholeVersion(string file, bool upToDate)
        {
            Assert.Equal(upToDate, FwUtilities.CheckFwUpToDate(file, "3.9.12 Dec,14,2026"));
        }

        /// <summary>
        /// The menu's beta firmware (release and stable both false) is looked up on the beta
        /// branch's latest files.
        /// </summary>
        [Fact]
        public void BetaFirmwareIsTakenFromTheBetaBranch()
        {
            using (var temp = new TempFolder())
            {
                foreach (var folder in new[] { "release/stable", "beta/latest" })
                {
                    Directory.CreateDirectory(temp.File(folder));
                    File.WriteAllText(temp.File(folder + "/TRIUMPH1-3.9.12.zip"), folder);
                }
                var server = new FirmwareServer(temp.Path);
                server.Start(0);
                var old = Config.Instance.FwUri;
                Config.Instance.FwUri = server.Url;
                try
                {
                    var uri = FwUploadUtils.GetFirmwareUrl("TRIUMPH1", "1", "121", "TRIUMPH", "3", false, false);
                    Assert.EndsWith("/beta/latest/TRIUMPH1-3.9.12.zip", uri);
                }
                finally
                {
                    Config.Instance.FwUri = old;
                    server.Stop();
                }
            }
        }
    }
}
