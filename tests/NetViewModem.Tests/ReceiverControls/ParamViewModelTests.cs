using System;
using System.Linq;
using System.Threading.Tasks;
using Gnss;
using Gnss.RcParamModels;
using NetInterfaces;
using NetViewModem.Tests.GnssTests;
using ReceiverControls.RcParamsViews;
using Xunit;

namespace NetViewModem.Tests.ReceiverControlsTests
{
    /// <summary>
    /// The parameter view models of the timing screen, printed and set in packets through a
    /// GnssReceiver against the receiver stand-in.
    /// </summary>
    public class ParamViewModelTests
    {
        [Fact]
        public async Task PlaceholderParameterIsPrintedUnderEachReplacement()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var name = new RcParamViewModel("log/%F%/name", "File Name");
                var packet = new ParamsPacketModel(new IParamModel[] { name, new ParamModel("rcv/model") });

                name.Replace("%F%", "a");
                await packet.PrintAsync(rig.Receiver);

                Assert.Equal("log/a/name", name.Param);
                Assert.Equal("log1213b.jps", name.Value);
                Assert.False(name.IsError);
                Assert.Equal("TRIUMPH2", packet.Params.Last().Value);

                // The template stays, so the next file can be put in.
                name.Replace("%F%", "x");
                await packet.PrintAsync(rig.Receiver);

                Assert.Equal("log/x/name", name.Param);
                Assert.True(name.IsError);
            }
        }

        [Fact]
        public async Task SetWritesTheValueAndReportsRefusals()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var mode = new RcParamViewModel("imu/mode", "IMU Mode") { Value = "on" };
                var id = new RcParamViewModel("rcv/id", "Receiver Id") { Value = "X" };

                await new ParamsPacketModel(new IParamModel[] { mode, id }).SetAsync(rig.Receiver);

                Assert.True(rig.StandIn.TryGet("/par/imu/mode", out var value));
                Assert.Equal("on", value);
                Assert.False(mode.IsError);
                // The id is read-only in the stand-in.
                Assert.True(id.IsError);
                Assert.False(string.IsNullOrEmpty(id.ErrorString));
            }
        }

        [Fact]
        public void HeaderPairsPackedIntoParametersReadBackAlike()
        {
            var headers = new String128ArrayPacketViewModel(new ParamsPacketModel(new IParamModel[] { new ParamModel("timing/cggtts/hdrs/0"), new ParamModel("timing/cggtts/hdrs/1") }));
            var pairs = new System.Collections.Generic.Dictionary<string, string> { { "LAB", "X" }, { "REFDLY", "1.5" } };

            headers.SetValuesFromDict(pairs);

            Assert.Equal(pairs, headers.GetDictFromValues());
        }

        [Fact]
        public async Task CartesianPositionIsReadIntoDatumAndCoordinates()
        {
            using (var rig = await ReceiverRig.OpenAsync("/par/ref/pos/gps/xyz {W84,+2845456.12340000,-2160954.56780000,+5265993.4321}"))
            {
                var position = new CartesianPositionViewModel("/par/ref/pos/gps/xyz");

                await new ParamsPacketModel(new IParamModel[] { position }).PrintAsync(rig.Receiver);

                Assert.Equal("W84", position.Datum);
                Assert.Equal(new[] { 2845456.1234, -2160954.5678, 5265993.4321 }, position.XYZ.Select(c => c.Value));
                Assert.All(position.XYZ, c => Assert.False(c.IsChanged));
                Assert.Equal("{W84,+2845456.12340000,-2160954.56780000,+5265993.4321}", position.Value);
            }
        }
    }
}
