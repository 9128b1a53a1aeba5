using System;
using System.Linq;
using System.Threading.Tasks;
using Controllers.Receiver;
using ModemSpectraData;
using NetViewModem.Tests.GnssTests;
using NetViewModem.Tests.SpectraControlsTests;
using SpectraControls;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The radio spectrum as the modem spectrum page (ReceiverControls.ModemSpectraControl) collects it
    /// through GnssViewModel from the receiver stand-in's inner modem on driver c, scanning two
    /// frequencies.
    /// </summary>
    public class RadioSweepTests
    {
        private static readonly string[] InnerModem =
        {
            "/par/modem/c/mode off", "/par/modem/c/scan/init off", "ro /par/modem/c/state scan",
            "ro /par/modem/c/scan/minfrq 403000", "ro /par/modem/c/scan/maxfrq 403025", "ro /par/modem/c/scan/step 25",
            "ro /par/modem/c/id 41", "ro /par/modem/c/model UHF", "ro /sim/radio/scan {403000:-95,403025:-80}"
        };

        /// <summary>
        /// The points that come while the scan parameters are read are held; once they are known,
        /// each sweep starts at its lowest frequency once.
        /// </summary>
        [Fact]
        public async Task RadioSweepGivesOnePointPerFrequencyInMaxAndMean()
        {
            using (var rig = await ReceiverRig.OpenAsync(InnerModem))
            {
                var model = new GnssViewModel(rig.Receiver);
                var plot = new RadioSpectraTests.RadioPlot();
                var specModel = new DynRadioSpectraViewModel { SpecContol = plot };

                // StartSpec, then Collect with WaitForParams beside it.
                model.CreateRadioSpecProc();
                var radioSpec = (RadioSpectrum)model.RadioSpecCollector;
                Assert.True(await radioSpec.Init(), radioSpec.Error);
                specModel.InitDyn();
                await radioSpec.StartSpec();
                radioSpec.LinkActionBlock(specModel.SpecAction);
                var parameters = WaitForParams(radioSpec, specModel);
                var collect = radioSpec.Collect();
                var deadline = DateTime.UtcNow.AddSeconds(15);
                while (DateTime.UtcNow < deadline && plot.MaxMeanUpdates == 0)
                    await Task.Delay(100);
                radioSpec.Cancel();
                await collect;
                await parameters;
                await radioSpec.Stop();
                await radioSpec.CompleteAction(specModel.SpecAction);

                Assert.Equal(new[] { 403000, 403025 }, plot.Max.Select(p => p.CurFrq));
                Assert.Equal(new[] { 403000, 403025 }, plot.Mean.Select(p => p.CurFrq));
                Assert.Equal(new[] { -95, -80 }, plot.Mean.Select(p => p.CurAmp));
            }
        }

        private static async Task WaitForParams(RadioSpectrum radioSpec, DynRadioSpectraViewModel specModel)
        {
            radioSpec.Error = await radioSpec.WaitForParams();
            if (!string.IsNullOrEmpty(radioSpec.Error)) return;
            specModel.InitParamsDyn(radioSpec.SpectrumParams as ModemSpectrumParams);
            radioSpec.Initialized = true;
        }
    }
}
