using System.Linq;
using System.Threading.Tasks;
using Controllers.Receiver;
using Gnss;
using Gnss.Greis;
using NetViewModem.Tests.GnssTests;
using Xunit;
using static NetViewModem.Tests.ControllersTests.ConnectionTests;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The receiver page's daisy chain (ModemsControl's DaisyChainOn and DaisyChainOff) through
    /// GnssViewModel, to the radio modem the receiver stand-in holds on its modem port.
    /// </summary>
    public class DaisyChainTests
    {
        [Fact]
        public async Task DaisyChainOffLeavesTheReceiverConnected()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var vm = rig.Model;
                // A second session of the receiver takes the commands while the first is chained.
                var second = new GnssConnectionModel(await StandInLink.OpenTransportAsync(rig.StandIn));
                second.StartAsync();
                Assert.True(await second.OpenSession());
                await vm.AddSession(second.Session);
                var radio = rig.StandIn.InnerModem;
                try
                {
                    Assert.True(await vm.Modems.RefreshDcPortAndStateAsync());
                    Assert.True(await vm.DaisyChainOnAsync(vm.Sessions.Single(s => s.Uuid == rig.Session.Uuid)));
                    var modem = vm.InnerModem;
                    Assert.NotNull(modem);
                    Assert.Equal(radio.OwnAddress, modem.OwnAddress);
                    Assert.True(radio.CommandMode);

                    await modem.DisconnectAsync();
                    vm.InnerModem = null;
                    await WaitFor(() => vm.DaisyChaned == null && !vm.HasLocked ? vm : null);

                    Assert.Equal("AT+EXIT", radio.Commands.Last());
                    Assert.False(radio.CommandMode);
                    var term = await rig.Session.GetSingleReplyAsync(GreisParamUtilities.CurTermPacket);
                    Assert.Equal("/dev/tcp/a", term?.Reply.Trim());
                    var replies = await vm.GetParams(new IGreisCommand[]
                    {
                        GreisParamUtilities.Print("imode", "/par/dev/tcp/a/imode"),
                        GreisParamUtilities.Print("echo", "/par/dev/tcp/a/echo"),
                        GreisParamUtilities.Print("port_echo", "/par/dev/ser/c/echo"),
                        GreisParamUtilities.Print("mode", "/par/modem/c/mode")
                    });
                    Assert.Equal(new[] { "cmd", "/dev/null", "/dev/null", "on" },
                        new[] { "imode", "echo", "port_echo", "mode" }.Select(c => GreisParamUtilities.Value(replies, c)));
                }
                finally
                {
                    second.Session.Dispose();
                }
            }
        }
    }
}
