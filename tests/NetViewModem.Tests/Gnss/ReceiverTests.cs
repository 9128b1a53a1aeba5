using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DorvoTor.Messages;
using Gnss;
using Gnss.Greis;
using Gnss.Messages;
using Gnss.RcModels;
using Gnss.RcParamModels;
using NetInterfaces;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// GnssReceiver against the receiver stand-in, made as Controllers makes it: the session detects the
    /// receiver, then the receiver object takes the session.
    /// </summary>
    public class ReceiverTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// A parameter as the screens hold one: printed and set under its own path as comment.
        /// </summary>
        private class ParamItem : IParamModel
        {
            public ParamItem(string param)
            {
                Param = param;
            }

            public string Param { get; }
            public string Value { get; set; }
            public bool IsError { get; set; }
            public string ErrorString { get; set; }
            public IGreisCommand PrintCommand => new GreisCommand(GreisCommandType.print, Param, Param);
            public IGreisCommand SetCommand => new GreisCommand(GreisCommandType.set, Param, Param, Value);
        }

        /// <summary>
        /// Expires 300 ms after its last message.
        /// </summary>
        private class QuickStreamer : NonEpochStreamer
        {
            protected override TimeSpan ExpiredTimeSpan => TimeSpan.FromMilliseconds(300);
        }

        /// <summary>
        /// Delta takes its sensors from the board: a Linux dual-antenna IMU board (its ASIC T28 makes
        /// the receiver Linux) or a plain one.
        /// </summary>
        [Theory]
        [InlineData("TRE_DUO_IMU", "T28", true)]
        [InlineData("TRG2", "T25", false)]
        public async Task StaticInfoPicksTheModelClassFromModelAndBoard(string board, string asic, bool linuxImuBoard)
        {
            using (var rig = await ReceiverRig.OpenAsync("ro /par/rcv/model DELTA", "ro /par/rcv/ver/board " + board, "ro /par/rcv/ver/asic " + asic))
            {
                var receiver = rig.Receiver;
                await receiver.GetStaticInfoAsync();

                Assert.Equal("A1B2C3D4E5F6", receiver.StaticInfo.ID);
                Assert.Equal("08154711", receiver.StaticInfo.Serial);
                Assert.Equal("3.9.4", receiver.StaticInfo.FWVersion);
                Assert.Equal(board, receiver.StaticInfo.BoardVer);
                Assert.Equal(Vendor.JAVADGNSS, receiver.StaticInfo.Vendor);
                Assert.Equal(RcModel.Delta, receiver.SpecificModel.Model);
                Assert.True(receiver.IsReady);
                Assert.False(receiver.HasModem);
                Assert.Equal(linuxImuBoard, receiver.IsLinux);
                Assert.Equal(linuxImuBoard, receiver.HasImu);
                Assert.Equal(linuxImuBoard, receiver.HasBl);
                Assert.Equal(linuxImuBoard, receiver.IsDuo);
                Assert.Equal(linuxImuBoard ? 2 : 1, receiver.AntCount);
            }
        }

        [Fact]
        public async Task EpochStreamGivesPositionSatellitesPerSystemAndTime()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var receiver = rig.Receiver;
                var epoch = new TaskCompletionSource<EpochInfo>();
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (e.PropertyName == "LastEpoch") epoch.TrySetResult(((EpochStreamer)s).LastEpoch);
                };
                receiver.EpochStream.PropertyChanged += handler;

                Assert.True(await receiver.OrderEpochMessages());
                Assert.True(receiver.EpochStream.IsLinked);
                Assert.Same(epoch.Task, await Task.WhenAny(epoch.Task, Task.Delay(Wait)));
                var info = epoch.Task.Result;

                Assert.Equal(55.79868535, info.GeodeticPosition.DecLatDouble, 6);
                Assert.Equal(37.52065353, info.GeodeticPosition.DecLonDouble, 6);
                Assert.Equal(380, info.GeodeticPosition.Alt, 3);
                Assert.Equal(new byte[] { 5, 12 }, info.Satellites.gps.Select(s => s.Num));
                var glonass = info.Satellites.glo.Single();
                Assert.Equal(3, glonass.Num);
                Assert.Equal(-5, glonass.Freq);
                Assert.Equal(5, info.Satellites.gal.Single().Num);
                Assert.Equal(5, info.Satellites.compass.Single().Num);
                var gps5 = info.Satellites.gps.First();
                Assert.Equal(45, gps5.Elev);
                Assert.Equal("120", gps5.AzDisplay);
                Assert.Equal(47, gps5.Sn1);
                Assert.Equal(DateTime.UtcNow.Year, info.RDate.Year);
                Assert.InRange(info.RTime.Tod, 1u, 86400000u);

                receiver.EpochStream.PropertyChanged -= handler;
                await receiver.DisableMessages(receiver.EpochStream);
                await receiver.EpochStream.Complete();
                Assert.False(receiver.EpochStream.IsLinked);
            }
        }

        /// <summary>
        /// An order the receiver refuses leaves the streamer unlinked.
        /// </summary>
        [Fact]
        public async Task RefusedOrderLeavesTheStreamUnlinked()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var stream = new EpochStreamer { Em = new IGreisCommand[] { new GreisCommand(GreisCommandType.em, "bad_em", "/wrap/1") } };

                Assert.False(await rig.Receiver.OrderMessages(stream));
                Assert.False(stream.IsLinked);
            }
        }

        /// <summary>
        /// Values are printed into the models, then the changes set; a read-only parameter is
        /// refused and an unknown one is an error on print.
        /// </summary>
        [Fact]
        public async Task ParamsPacketIsPrintedAndSet()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var msint = new ParamItem("/par/raw/msint");
                var imu = new ParamItem("/par/imu/mode");
                var id = new ParamItem("/par/rcv/id");
                var none = new ParamItem("/par/none");
                var packet = new ParamsPacketModel(new IParamModel[] { msint, imu, id, none });

                await packet.PrintAsync(rig.Receiver);

                Assert.Equal("100", msint.Value);
                Assert.Equal("off", imu.Value);
                Assert.Equal("A1B2C3D4E5F6", id.Value);
                Assert.True(none.IsError);
                Assert.False(string.IsNullOrEmpty(none.ErrorString));

                msint.Value = "50";
                imu.Value = "on";
                id.Value = "X";
                await new ParamsPacketModel(new IParamModel[] { msint, imu, id }).SetAsync(rig.Receiver);

                Assert.False(msint.IsError);
                Assert.False(imu.IsError);
                Assert.True(id.IsError);
                Assert.True(rig.StandIn.TryGet("/par/raw/msint", out var raw));
                Assert.Equal("50", raw);
                Assert.True(rig.StandIn.TryGet("/par/imu/mode", out var mode));
                Assert.Equal("on", mode);
                Assert.Equal(50, await rig.Receiver.GetMsint());
            }
        }

        /// <summary>
        /// PrintSingleParam and SendSingleParam answer as the calibrations read them: "error"
        /// for a refused print, empty for a set that passed, the receiver's text for one refused.
        /// </summary>
        [Fact]
        public async Task SingleParamsGiveErrorTextsAsTheCalibrationsRead()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var receiver = rig.Receiver;

                Assert.Equal("off", await receiver.PrintSingleParam(GreisParamUtilities.GetImuMode));
                Assert.Equal("error", await receiver.PrintSingleParam(GreisParamUtilities.GetMagMode));
                Assert.Equal(string.Empty, await receiver.SendSingleParam(GreisParamUtilities.SetImuMsint(20)));
                Assert.Equal(20, await receiver.GetMsint(GreisParamUtilities.GetImuMsint));
                Assert.Contains("unknown", await receiver.SendSingleParam(GreisParamUtilities.SetMagMode(true)));
            }
        }

        [Fact]
        public async Task FileListIsRead()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var receiver = rig.Receiver;

                Assert.True(await receiver.GetFileList());

                var files = receiver.TelnerenFiles.ToDictionary(f => f.Name);
                Assert.Equal(new[] { ".sysinfo", "log1213a.jps", "log1213b.jps", "rtpk_1.json" }, files.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.True(files[".sysinfo"].IsHidden);
                Assert.False(files["log1213a.jps"].IsHidden);
                Assert.Equal(TelnerenFileState.Recording, files["log1213b.jps"].State);
                Assert.Equal(TelnerenFileState.Fixed, files["log1213a.jps"].State);
                Assert.Equal(".json", files["rtpk_1.json"].Extension);
                Assert.Equal("log1213a.jps", receiver.GetFileToDownLoad().Name);
                Assert.Equal(4, (await receiver.GetInfoParamsAsync()).FileCount);
            }
        }

        /// <summary>
        /// The set is read from the receiver; replacing its messages removes every old one and
        /// creates and sets each new one.
        /// </summary>
        [Fact]
        public async Task PredefinedMessageSetBuildsItsApplyPacket()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var set = new PortsOutput().PredifSets.Single();
                var reply = (await rig.Receiver.SendParamPackAsync(new[] { set.GetCommand })).Single();
                Assert.True(reply.Ok);
                set.Messages.AddRange(OutMsg.ParseOutput(reply.Reply)
                    .Select(m => new EditableOutMsg { Type = m.Type, MsgID = m.MsgID, Rate = m.Rate }));
                Assert.Equal(0, set.MessForEditing);

                var replacement = new SmartCollection<OutMsg>();
                replacement.Add(new EditableOutMsg { Type = MessageType.rtcm3, MsgID = "1004", Rate = "0.5", Flag = "1" });
                set.ReplaceMessages(replacement);

                var packet = set.GetApplyPacket().Select(c => c.GetCommand.Trim()).ToArray();
                Assert.Equal(new[]
                {
                    "%remove_/msg/def_RT%remove,/msg/def/telneren/RT",
                    "%remove_/msg/def_PG%remove,/msg/def/telneren/PG",
                    "%remove_/msg/def_GGA%remove,/msg/def/nmea/GGA",
                    "%create_/msg/def_1004%create,/msg/def/rtcm3/1004",
                    "%edit_/msg/def_1004%set,/msg/def/rtcm3/1004,{0.5,0,0,0x1}"
                }, packet);
            }
        }

        [Fact]
        public async Task OutMsgParsesAPortOutputList()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var output = await rig.Receiver.GetPortOutputAsync("/dev/ser/a");

                var messages = OutMsg.ParseOutput(output).ToArray();
                Assert.Equal(new[] { "1004", "1012" }, messages.Select(m => m.MsgID));
                Assert.All(messages, m => Assert.Equal(MessageType.rtcm3, m.Type));
                Assert.Equal(new[] { 1.0, 0.5 }, messages.Select(m => m.RateDub));
                Assert.Equal("1004(1),1012(0.5)", OutMsg.GetMpFormatDetails(output));
            }
        }

        /// <summary>
        /// A linked stream is fresh while its messages come and expires once they stop; an
        /// unlinked one never expires.
        /// </summary>
        [Fact]
        public async Task NonEpochStreamExpiresWhenItsMessagesStop()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var stream = new QuickStreamer
                {
                    Em = new[] { GreisParamUtilities.Parse("%pos_em%em,/wrap/2,/msg/telneren/{RT,PG,ET}:0.1") },
                    Dm = new IGreisCommand[] { GreisParamUtilities.Parse("%pos_dm%dm,/wrap/2") }
                };

                Assert.True(await rig.Receiver.OrderMessages(stream));
                await Task.Delay(500);
                Assert.False(stream.IsExpired);
                Assert.IsType<GeodeticPositionMessage>(stream.Messages["PG"]);
                Assert.IsType<ReceiverTimeMessage>(stream.Messages["~~"]);

                await rig.Receiver.DisableMessages(stream);
                await Task.Delay(700);
                Assert.True(stream.IsExpired);

                await stream.Complete();
                Assert.False(stream.IsExpired);
            }
        }
    }
}
