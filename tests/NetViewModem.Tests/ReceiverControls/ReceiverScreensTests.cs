using System;
using System.Linq;
using System.Threading.Tasks;
using Controllers.ViewModels;
using DorvoTor.Enums;
using Gnss;
using Gnss.Messages;
using NetViewModem.Tests.GnssTests;
using ReceiverControls;
using Xunit;

namespace NetViewModem.Tests.ReceiverControlsTests
{
    /// <summary>
    /// What the receiver page's Satellites and Output tiles load: the sky plot's values of the
    /// satellites, the user's message sets saved and brought back.
    /// </summary>
    public class ReceiverScreensTests
    {
        /// <summary>
        /// The satellites view model (as GnssViewModel makes it from the receiver) follows the
        /// epochs; each satellite gives the sky plot its elevation and azimuth in degrees.
        /// </summary>
        [Fact]
        public async Task SatellitesGiveTheSkyPlotElevationAndAzimuthFromTheEpoch()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var sats = new SatellitesViewModel(rig.Receiver);
                var shown = new TaskCompletionSource<SatInfo[]>();
                sats.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(SatellitesViewModel.Satellites) && sats.Satellites.Length > 0)
                        shown.TrySetResult(sats.Satellites);
                };
                sats.IsActive = true;

                Assert.True(await rig.Receiver.OrderEpochMessages());
                Assert.Same(shown.Task, await Task.WhenAny(shown.Task, Task.Delay(TimeSpan.FromSeconds(5))));
                var gps5 = (await shown.Task).First(s => s.SatSys == SatSystem.GPS && s.Num == 5);

                Assert.Equal(45, gps5.Elevation);
                Assert.Equal(120, gps5.Azimut);
                Assert.True(double.IsNaN(new SatInfo().Elevation));

                sats.IsActive = false;
                await rig.Receiver.DisableMessages(rig.Receiver.EpochStream);
                await rig.Receiver.EpochStream.Complete();
            }
        }

        /// <summary>
        /// A set saved in the settings comes back into the Output tile's sets with its messages,
        /// once however often it is loaded.
        /// </summary>
        [Fact]
        public void SavedCustomSetsAreLoadedBackOnce()
        {
            var before = Config.Instance.CustomMessageSets;
            try
            {
                var set = new CustomMessageSet { Name = "rover" };
                set.Messages.Add(new EditableOutMsg { Type = MessageType.rtcm3, MsgID = "1004", Rate = "0.5" });
                Config.Instance.CustomMessageSets = new[] { set }.ToList();

                var ports = new PortsOutput();
                ports.LoadCustomSets(Config.Instance.CustomMessageSets);
                ports.LoadCustomSets(Config.Instance.CustomMessageSets);

                var loaded = Assert.Single(ports.CustomSets);
                Assert.Equal(set.Uid, loaded.Uid);
                Assert.Equal("rover", loaded.Name);
                var msg = Assert.IsType<EditableOutMsg>(Assert.Single(loaded.Messages));
                Assert.Equal(MessageType.rtcm3, msg.Type);
                Assert.Equal("1004", msg.MsgID);
                Assert.Equal("0.5", msg.Rate);
            }
            finally
            {
                Config.Instance.CustomMessageSets = before;
            }
        }
    }
}
