using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Controllers;
using Controllers.Receiver;
using ModemSpectraData;
using DorvoTor.Messages;
using Gnss.Greis;
using Gnss.Messages;
using NetInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Xunit;
using static Gnss.GreisParamUtilities;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The menu bar's resets, the options service and the real-time logger, through GnssViewModel
    /// against the stand-ins.
    /// </summary>
    public class ReceiverServicesTests
    {
        /// <summary>
        /// A reset keeps the parameters; an NVRAM clear puts them back to their defaults; a file
        /// system init leaves no file.
        /// </summary>
        [Fact]
        public async Task ResetKeepsParametersNvramClearRestoresThemAndInitFsEmptiesTheFiles()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var model = rig.Model;
                Assert.Equal(string.Empty, await model.SendCommands(new[] { Set("msint", "/par/raw/msint", "50") }));

                Assert.Equal(string.Empty, await model.ResetReceiver());
                Assert.Equal("50", (await model.GetSingleReply(Print("msint", "/par/raw/msint"))).Reply.Trim());

                Assert.Equal(string.Empty, await model.ClearNVRam());
                Assert.Equal("100", (await model.GetSingleReply(Print("msint", "/par/raw/msint"))).Reply.Trim());
                Assert.Equal(2, rig.StandIn.Restarts);

                Assert.Equal(string.Empty, await model.CreateFile("rec.jps", 'b'));
                Assert.Equal(string.Empty, await model.StartFile('b', 0.05));
                Assert.Equal(string.Empty, await model.InitFs());
                Assert.Empty(model.TelnerenFiles);
                Assert.Null(await model.GetFileContentAsync("rec.jps", TimeSpan.FromSeconds(10)));
            }
        }

        /// <summary>
        /// The Messages screen's Apply sends an edited rate (with no flags: "0x") and a removal,
        /// which the receiver takes; Restore brings the set's own messages back.
        /// </summary>
        [Fact]
        public async Task MessageSetIsEditedAndRestored()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var model = rig.Model;
                var set = model.PortsOut.PredifSets.Single();
                Assert.Equal(string.Empty, await model.GetPredifSetsMessages(set));
                var messages = set.Messages.Cast<EditableOutMsg>().ToArray();
                messages[0].Rate = "2";
                messages[0].Edited = true;
                messages[2].Removed = true;

                Assert.Equal(string.Empty, await model.SendCommands(set.GetApplyPacket()));
                Assert.Equal(string.Empty, await model.GetPredifSetsMessages(set));
                Assert.Equal(new[] { "RT:2", "PG:1" }, set.Messages.Select(m => m.MsgID + ":" + m.RateDub));

                Assert.Equal(string.Empty, await model.GetActionReply((GreisCommand)set.InitCommand));
                Assert.Equal(string.Empty, await model.GetPredifSetsMessages(set));
                Assert.Equal(new[] { "RT:1", "PG:1", "GGA:5" }, set.Messages.Select(m => m.MsgID + ":" + m.RateDub));
            }
        }

        /// <summary>
        /// The radio spectrum puts the inner modem into scan mode, reads the scan range once the
        /// modem scans, and gives the modem its mode back when stopped.
        /// </summary>
        [Fact]
        public async Task RadioScanRunsOnTheInnerModemAndRestoresItsMode()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var model = rig.Model;
                model.CreateRadioSpecProc();
                var scan = (RadioSpectrum)model.RadioSpecCollector;

                Assert.True(await scan.Init());
                Assert.Equal(string.Empty, await scan.WaitForParams());
                var range = (ModemSpectrumParams)scan.SpectrumParams;
                Assert.Equal(new[] { 403000, 403050, 25 }, new[] { range.MinFreq, range.MaxFreq, range.FreqStep });
                Assert.Equal("UHF0815", range.Id);

                await scan.Stop();
                Assert.True(await model.Modems.RefreshInternalPortAndStateAsync());
                Assert.True(model.Modems.IsInternalModemReady);
            }
        }

        private sealed class SpoofRecorder : IGnssMessageProcessor
        {
            public readonly BlockingCollection<TelnerenMessage> Messages = new BlockingCollection<TelnerenMessage>();

            public void ProcessMessage(TelnerenMessage message, IEnumerable<byte> slotsToremove)
            {
                Messages.Add(message);
            }
        }

        /// <summary>
        /// With spoof mode set on, detection gets the receiver's "sj" reports, naming the
        /// spoofed satellite.
        /// </summary>
        [Fact]
        public async Task SpoofDetectionGetsReportsOnceTheModeIsOn()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var model = rig.Model;
                var recorder = new SpoofRecorder();
                model.SpoofProcessor.MessageProcessor = recorder;
                Assert.False(await model.CheckSpoof());
                Assert.Equal(string.Empty, await model.SetSpoofMode(true));
                Assert.True(await model.CheckSpoof());

                await model.StartSpoofDetect();
                Assert.True(recorder.Messages.TryTake(out var message, 3000));
                await model.StopSpoofDetect();

                var sj = Assert.IsType<SpoofSjMessage>(message);
                Assert.Equal(1, sj.Spoofed);
                Assert.Equal(new short[] { 12 }, sj.Peaks.Where(p => p.SecondPeak > 0).Select(p => p.Num));
            }
        }

        /// <summary>
        /// The options service at Config.OafUri has no options for the receiver and refuses the
        /// download.
        /// </summary>
        [Fact]
        public async Task OptionsServiceRefuses()
        {
            var service = new OptionsService.Service();
            service.Start(0);
            var old = Config.Instance.OafUri;
            Config.Instance.OafUri = "http://127.0.0.1:" + service.Port + "/services/OAFService";
            try
            {
                using (var rig = await GnssViewModelTests.Rig.OpenAsync())
                {
                    Assert.False(await rig.Model.CheckOptions(rig.Model.OafServiceClient));
                    var error = await Assert.ThrowsAsync<InvalidOperationException>(() => rig.Model.DownloadOptions(rig.Model.OafServiceClient, TimeSpan.FromSeconds(10)));
                    Assert.Equal("access_is_denied", error.Message);
                }
            }
            finally
            {
                Config.Instance.OafUri = old;
                service.Stop();
            }
        }

        /// <summary>
        /// The logger takes over the session's link and writes the receiver's messages into a
        /// file of the job's folder and prefix until the job's file count is done.
        /// </summary>
        [Fact]
        public async Task RealTimeLoggerWritesTheStreamIntoAFile()
        {
            using (var folder = new TempFolder())
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var job = new ScheduleJob { Path = folder.Path, Period = 2, FileCount = 1, Prefics = "rt_", Interval = 0.1, MessagesTimeout = 5, Messages = OutputMessages.Telneren };
                var logger = await rig.Model.LockRealTimeChannel(rig.Model.Sessions.Single(), job);
                await Task.Run(() => logger.Start());
                rig.Model.ReleaseRealTimeChannel();

                Assert.Equal(LocalResources.Properties.Resources.Finished, logger.Status);
                var file = Directory.GetFiles(folder.Path, "rt_*.telneren").OrderBy(f => f).First();
                Assert.True(logger.Counter >= 1);
                Assert.Contains("~~005", Encoding.ASCII.GetString(File.ReadAllBytes(file)));
            }
        }
    }
}
