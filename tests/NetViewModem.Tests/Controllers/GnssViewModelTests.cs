using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Controllers;
using Controllers.Receiver;
using Gnss;
using Gnss.Greis;
using NetInterfaces;
using NetViewModem.Tests.GnssTests;
using ReceiverStandIn;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// GnssViewModel as MainViewModel makes it (a GnssReceiver from the identity GnssConnectionModel
    /// detected, its session added), against the receiver stand-in.
    /// </summary>
    public class GnssViewModelTests
    {
        internal sealed class Rig : IDisposable
        {
            public Receiver StandIn;
            public IGnssSession Session;
            public GnssViewModel Model;

            /// <summary>
            /// The stand-in with the given lines put over its params.txt.
            /// </summary>
            public static async Task<Rig> OpenAsync(params string[] paramLines)
            {
                var standIn = StandInLink.NewStandIn(paramLines);
                standIn.Start(0);
                var transport = await StandInLink.OpenTransportAsync(standIn);
                var connection = new GnssConnectionModel(transport);
                connection.StartAsync();
                Assert.True(await connection.OpenSession());

                var model = new GnssViewModel(new GnssReceiver(connection.Id, connection.Model, connection.Vendor));
                await model.AddSession(connection.Session);
                return new Rig { StandIn = standIn, Session = connection.Session, Model = model };
            }

            public void Dispose()
            {
                Model.RcModel.Dispose();
                Session.Dispose();
                StandIn.Stop();
            }
        }

        [Fact]
        public async Task InitReadsTheReceiverInfo()
        {
            using (var rig = await Rig.OpenAsync("ro /par/rcv/ver/board TRIUMPH2_10", "ro /par/rcv/ver/hw 121"))
            {
                var model = rig.Model;
                await model.Init();

                Assert.True(model.Connected);
                Assert.Equal(ReceiverState.Connected, model.State);
                Assert.Equal("A1B2C3D4E5F6", model.Id);
                Assert.Equal("TRIUMPH2", model.Model);
                Assert.Equal("08154711", model.Serial);
                Assert.Equal("3.9.4", model.FWVersion);
                Assert.Equal("TRIUMPH2_10", model.BoardVer);
                Assert.Equal("TRIUMPH2", model.Board);
                Assert.Equal("10", model.Revision);
                Assert.Equal(121, model.Hw);
                Assert.Equal(4, model.InfoParams.FileCount);
                Assert.Equal("/dev/tcp/a", model.Sessions.Single().CurTerm);
            }
        }

        /// <summary>
        /// A refused command ends the action with the receiver's error; an accepted one with
        /// Success.
        /// </summary>
        [Fact]
        public async Task ActionStartAndFinishMoveTheActivityStatus()
        {
            using (var rig = await Rig.OpenAsync("-/par/pos/pd/reset"))
            {
                var model = rig.Model;

                model.StartAction(ReceiverAction.InitParameters);
                Assert.Equal(ReceiverAction.InitParameters, model.ActivityStatus.Activity);
                Assert.Equal(OperationResult.Started, model.ActivityStatus.Result);
                Assert.Equal(OperationResult.Error, model.GetActionResult(await model.ResetRtk()));
                Assert.Equal(OperationResult.Error, model.ActivityStatus.Result);
                Assert.Contains("unknown parameter", model.ActivityStatus.ActionError);

                model.ClearAction();
                model.StartAction(ReceiverAction.Reset);
                var set = new IGreisCommand[] { new GreisCommand(GreisCommandType.set, "msint", "/par/raw/msint", "200") };
                var result = model.GetActionResult(await model.SendCommands(set));
                model.FinishAction(result);
                Assert.Equal(OperationResult.Success, model.ActivityStatus.Result);
                Assert.Equal(string.Empty, model.ActivityStatus.ActionError);
            }
        }

        /// <summary>
        /// A value set through SendCommands is read back through GetParams; a read-only one is
        /// refused with the receiver's text.
        /// </summary>
        [Fact]
        public async Task ParametersRoundTripThroughSendCommandsAndGetParams()
        {
            using (var rig = await Rig.OpenAsync())
            {
                var model = rig.Model;

                Assert.Equal(string.Empty, await model.SendCommands(new IGreisCommand[]
                {
                    new GreisCommand(GreisCommandType.set, "set_msint", "/par/raw/msint", "200"),
                    new GreisCommand(GreisCommandType.set, "set_imode", "/par/imu/mode", "on")
                }));
                var replies = await model.GetParams(new IGreisCommand[]
                {
                    new GreisCommand(GreisCommandType.print, "msint", "/par/raw/msint"),
                    new GreisCommand(GreisCommandType.print, "imode", "/par/imu/mode")
                });
                Assert.Equal("200", replies.Single(r => r.Comment == "msint").Reply.Trim());
                Assert.Equal("on", replies.Single(r => r.Comment == "imode").Reply.Trim());

                var refused = await model.SendCommands(new IGreisCommand[] { new GreisCommand(GreisCommandType.set, "set_id", "/par/rcv/id", "X") });
                Assert.Contains("read only", refused);
            }
        }

        /// <summary>
        /// The receiver's option list is read with each option's values; the receiver takes no
        /// option line, and each refused one is named.
        /// </summary>
        [Fact]
        public async Task OptionsAreReadAndRefusedLinesNamed()
        {
            using (var rig = await Rig.OpenAsync())
            {
                var model = rig.Model;

                await model.LoadOptions();
                Assert.Equal(new[] { "GPS", "RTK", "SPOOF" }, model.Options.Select(o => o.Option));
                var spoof = model.Options.Last();
                Assert.Equal(new[] { "1", "0", "1", "2027-06-30" }, new[] { spoof.CurrentRaw, spoof.PurchasedRaw, spoof.LeasedRaw, spoof.Date });

                var result = await model.UploadOptions(new[] { "set,/par/opt/GPS,{1,1,1,2031-01-01}", "set,/par/opt/RTK,{1,1,1,2031-01-01}" });
                Assert.Equal(0, result.Loaded);
                Assert.Equal(new[] { "GPS", "RTK" }, result.Errors);
                model.InvalidateOptions();
                Assert.Null(model.Options);
            }
        }

        /// <summary>
        /// Without a running epoch stream the position messages are ordered just for the read.
        /// </summary>
        [Fact]
        public async Task PositionIsReadWithoutAnEpochStream()
        {
            using (var rig = await Rig.OpenAsync())
            {
                var model = rig.Model;

                await model.GetPosition();

                Assert.NotNull(model.GdPosition);
                Assert.Equal(55.79868535, model.GdPosition.Geo.BDeg, 6);
                Assert.Equal(37.52065353, model.GdPosition.Geo.LDeg, 6);
                Assert.False(rig.Model.RcModel.PositionStream.IsLinked);
            }
        }

        /// <summary>
        /// RemoveViewModel takes the model out of the shared device list (the main window's close
        /// loop waits for that); the ended session is dropped once.
        /// </summary>
        [Fact]
        public async Task RemoveViewModelLeavesTheSharedCollection()
        {
            using (var rig = await Rig.OpenAsync())
            {
                var model = rig.Model;
                var devices = new ObservableCollection<IDeviceViewModel>();
                model.GnssModels = devices;
                devices.Add(model);

                Assert.True(await model.DisonnectChannel(rig.Session.Uuid));
                Assert.False(await model.DisonnectChannel(rig.Session.Uuid));
                Assert.False(model.Connected);
                Assert.Equal(ReceiverState.Disconnected, model.State);

                model.RemoveViewModel();
                Assert.Empty(devices);
            }
        }
    }
}
