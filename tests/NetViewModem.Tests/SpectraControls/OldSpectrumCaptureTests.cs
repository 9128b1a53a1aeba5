using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controllers.Receiver;
using NetViewModem.Tests.ControllersTests;
using NetViewModem.Tests.UtilitiesTests;
using SpectraControls;
using Xunit;
using StandIn = ReceiverStandIn.Receiver;

namespace NetViewModem.Tests.SpectraControlsTests
{
    /// <summary>
    /// The spectrum page on a receiver of the old format ("sP"), its calls replayed in order:
    /// SpecControl's folder, CollectSpecToolGroup's Start and Collect, then AutoCash.
    /// </summary>
    public class OldSpectrumCaptureTests
    {
        [Fact]
        public async Task AllBandsAreCapturedAndSavedInTheReceiversFolder()
        {
            using (var rig = await GnssViewModelTests.Rig.OpenAsync())
            using (var root = new TempFolder())
            {
                var vm = rig.Model;
                var specModel = new DynSpectraViewModel();
                specModel.CreateSpectrFolder(root.Path, vm.CustomName, vm.Id);

                vm.CreateSpecProc();
                var spec = Assert.IsType<RcSpectrum>(vm.SpecCollector);
                Assert.True(await spec.Init(specModel.InitParams), spec.Error);
                specModel.InitDyn(spec.SpectrumParams, specModel.InitParams.NAver);
                spec.LinkActionBlock(specModel.SpecAction);
                Assert.True(await spec.CollectBands());
                await spec.Stop();
                await spec.CompleteAction(specModel.SpecAction);
                await specModel.Complete();
                specModel.CashToFile("capture.spm", new ReceiverSpectrumInfo(vm.RcModel.StaticInfo), DateTime.UtcNow, spec.Title);

                var file = Path.Combine(root.Path, vm.Id, "capture.spm");
                var saved = Assert.IsType<ReceiverSpectrumFull>(specModel.LoadSpectrumFromFile(file));
                Assert.Equal(new[] { "L1", "L2" }, saved.Spectrums.Select(b => b.Band));
                Assert.Equal(Enumerable.Range(0, 3).Select(n => (double)StandIn.SpectrumPoint(n, 1)),
                    saved.Spectrums.Last().SpectrumPoints.Select(p => p.Spec));
            }
        }
    }
}
