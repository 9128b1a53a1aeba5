using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Gnss;
using Gnss.Greis;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The GREIS tile's console on the receiver's own session, as CaptureToolbarControl takes
    /// and frees it.
    /// </summary>
    public class ManualCaptureTests
    {
        [Fact]
        public async Task ConsoleTalksOnTheCapturedSessionUntilItIsFreed()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            {
                var vm = rig.Model;
                var terminal = await vm.CaptureManualAsync(vm.Sessions.Single().Uuid);

                Assert.Same(rig.Session, vm.ManualCaptured);
                Assert.Equal(GnssSessionMode.Manual, rig.Session.Mode);
                Assert.Equal("/dev/tcp/a", vm.ManualCapturedCurTerm);
                var text = new StringBuilder();
                terminal.Session.PropertyChanged += (s, e) => { lock (text) text.Append(terminal.Session.Data); };
                terminal.Send("print,/par/rcv/model\r\n");
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (DateTime.UtcNow < deadline && !text.ToString().Contains("TRIUMPH2"))
                    await Task.Delay(50);
                Assert.Contains("TRIUMPH2", text.ToString());

                await vm.ReleaseManualAsync();
                Assert.Null(vm.ManualCaptured);
                Assert.Equal(GnssSessionMode.Cmd, rig.Session.Mode);
                var replies = await vm.GetParams(new IGreisCommand[] { GreisParamUtilities.Print("model", "/par/rcv/model") });
                Assert.Equal("TRIUMPH2", GreisParamUtilities.Value(replies, "model"));
            }
        }
    }
}
