using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using GnssSpectraControls;
using GnssSpectraData;
using ModemSpectraData;
using SpectraControls;
using SpectraInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.SpectraControlsTests
{
    /// <summary>
    /// A radio modem spectrum through DynRadioSpectraViewModel as the modem spectrum page (ReceiverControls
    /// ModemSpectraControl) drives it: sweeps posted to SpecAction reach the radio plot, with max
    /// and mean traces; the capture is saved and opened again.
    /// </summary>
    public class RadioSpectraTests : IDisposable
    {
        private readonly TempFolder _root = new TempFolder();

        private readonly RadioPlot _plot = new RadioPlot();

        private readonly DynRadioSpectraViewModel _model;

        public RadioSpectraTests()
        {
            _model = new DynRadioSpectraViewModel { SpecContol = _plot };
        }

        public void Dispose()
        {
            _root.Dispose();
        }

        [Fact]
        public async Task SweepsReachThePlotWithMaxAndMean()
        {
            _model.InitDyn();
            _model.InitParamsDyn(new ModemSpectrumParams { MinFreq = 100, MaxFreq = 104, Id = "41" });
            Assert.Equal(100, _plot.Params.MinFreq);

            Post((100, 10), (101, 20), (102, 30));
            Post((103, 40), (104, 50));
            // A batch that holds the sweep start but does not begin with it is not plotted.
            Post((102, 99), (100, 99));
            Post((100, 30), (101, 10), (102, 50));
            Post((103, 20), (104, 70));
            Post((100, 20));
            _model.SpecAction.Complete();
            await _model.Complete();

            // Each new sweep clears the plot; the finished one is folded into max and mean.
            Assert.Equal(3, _plot.Clears);
            Assert.Equal(2, _plot.MaxMeanUpdates);
            Assert.Equal(new[] { 30, 20, 50, 40, 70 }, _plot.Max.Select(p => p.CurAmp));
            Assert.Equal(new[] { 20, 15, 40, 30, 60 }, _plot.Mean.Select(p => p.CurAmp));
            Assert.Equal(new[] { 100, 101, 102, 103, 104 }, _plot.Mean.Select(p => p.CurFrq));
            Assert.Equal(new[] { 100 }, _plot.SpectrumData.Select(p => p.CurFrq));

            var end = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var saved = Assert.IsType<ReceiverRadioSpectrum>(_model.GetSpectrumToSave(null, end));
            Assert.Equal((_plot.StartDate, end), (saved.date, saved.EndDate));
            Assert.Equal(new[] { 20 }, saved.Spectrums.Select(p => p.CurAmp));
            Assert.Equal(new[] { 30, 20, 50, 40, 70 }, saved.MaxSpectrum.Select(p => p.CurAmp));
            Assert.Equal(RadioType.Fh, saved.Settings.Type);
        }

        [Fact]
        public async Task RadioCaptureSavedOpensAgain()
        {
            _model.InitDyn();
            _model.InitParamsDyn(new ModemSpectrumParams { MinFreq = 100, MaxFreq = 101 });
            Post((100, 10), (101, 20));
            Post((100, 30), (101, 5));
            _model.SpecAction.Complete();
            await _model.Complete();

            _model.CreateSpectrFolder(_root.Path, "UHF", "id");
            _model.CashToFile("2026.03.04_05.06.07.spm", new ReceiverSpectrumInfoBase(), DateTime.UtcNow, "Radio");
            string path = Path.Combine(_root.Path, "UHF", "2026.03.04_05.06.07.spm");
            _model.LoadFromFile(path);

            var loaded = Assert.IsType<ReceiverRadioSpectrum>(_plot.Loaded);
            Assert.Equal("2026.03.04_05.06.07", _model.FileName);
            Assert.Equal(new[] { 30, 5 }, loaded.Spectrums.Select(p => p.CurAmp));
            Assert.Equal(new[] { 10, 20 }, loaded.MaxSpectrum.Select(p => p.CurAmp));
            Assert.Equal(new[] { 10, 20 }, loaded.MeanSpectrum.Select(p => p.CurAmp));
            Assert.Equal(101, loaded.Settings.MaxFreq);

            // A file that keeps the last sweep shows it in place of the stored one.
            loaded.LastSpectrum = new[] { new ModemSpectrum { CurFrq = 100, CurAmp = 77 } };
            loaded.JsonSerializeToFile(path);
            var reopened = Assert.IsType<ReceiverRadioSpectrum>(_model.LoadSpectrumFromFile(path));
            Assert.Equal(new[] { 77 }, reopened.Spectrums.Select(p => p.CurAmp));
        }

        private void Post(params (int Frq, int Amp)[] points)
        {
            Assert.True(_model.SpecAction.Post(points.Select(p => (ISpectrumValue)new ModemSpectrum { CurFrq = p.Frq, CurAmp = p.Amp }).ToArray()));
        }

        /// <summary>
        /// Stands for the radio plot: keeps the sweep as RadioSpectrumPlot does and records the
        /// traces it is given.
        /// </summary>
        internal sealed class RadioPlot : ISpectrumControl, IRadioSpectrumDynControl
        {
            private readonly List<ModemSpectrum> _points = new List<ModemSpectrum>();

            public ModemSpectrumParams Params { get; private set; }

            public int Clears { get; private set; }

            public int MaxMeanUpdates { get; private set; }

            public ModemSpectrum[] Max { get; private set; }

            public ModemSpectrum[] Mean { get; private set; }

            public SpectrumInfoBase Loaded { get; private set; }

            public IEnumerable<ModemSpectrum> SpectrumData => _points.ToArray();

            public DateTime StartDate { get; private set; }

            public void InitParam(ModemSpectrumParams radioParams)
            {
                Params = radioParams;
            }

            public void InitDyn()
            {
                StartDate = new DateTime(2026, 3, 4, 5, 0, 0, DateTimeKind.Utc);
                _points.Clear();
            }

            public void ClearSpectrumPoints()
            {
                Clears++;
                _points.Clear();
            }

            public void AddSpecPoints(ModemSpectrum[] values)
            {
                _points.AddRange(values);
            }

            public void UpdateMaxMeanPlots(IEnumerable<ModemSpectrum> maxSpectrum, IEnumerable<ModemSpectrum> meanSpectrum)
            {
                MaxMeanUpdates++;
                Max = maxSpectrum.Select(p => new ModemSpectrum { CurFrq = p.CurFrq, CurAmp = p.CurAmp }).ToArray();
                Mean = meanSpectrum.Select(p => new ModemSpectrum { CurFrq = p.CurFrq, CurAmp = p.CurAmp }).ToArray();
            }

            public void FileLoaded(SpectrumInfoBase receiverSpectrum)
            {
                Loaded = receiverSpectrum;
            }

            public int NOut { get; set; }
            public CollectBandMode CollectMode { set { } }
            public char CurAnt { set { } }
            public void ShowMax(bool check) { }
            public void ShowMean(bool check) { }
            public void SelectBand(string band) { }
            public void UpdateBand(string band) { }
            public void ShowPlots(SpectrumInfoBase receiverSpectrums) { }
            public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant) { }
            public Task SavePlotsAsync(string path, string header) { return Task.FromResult(0); }
            public void ApplyFilter(SpectrumMode mode, int resolution) { }
            public void ClearFilters() { }
        }
    }
}
