using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor.Enums;
using Gnss;
using GnssSpectraControls;
using GnssSpectraData;
using NetInterfaces;
using SpectraControls;
using SpectraInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.SpectraControlsTests
{
    /// <summary>
    /// A live GNSS spectrum through DynSpectraViewModel as the spectrum page (ReceiverControls
    /// CollectSpecToolGroup) drives it: values posted to SpecAction, epochs, receiver statistic,
    /// then the capture and its band files.
    /// </summary>
    public class LiveSpectraTests : IDisposable
    {
        private readonly TempFolder _root = new TempFolder();

        private readonly LivePlots _plots = new LivePlots();

        private readonly DynSpectraViewModel _model;

        public LiveSpectraTests()
        {
            _model = new DynSpectraViewModel { SpecContol = _plots };
        }

        public void Dispose()
        {
            _root.Dispose();
        }

        [Fact]
        public async Task LiveStreamBecomesBandDataWithStatistics()
        {
            // GpsL1 is listed twice: the receiver scans it twice, the third column is its second half.
            var specParams = new SpectrumParams
            {
                LastNum = 3,
                BandsFreqs = new[]
                {
                    new BandFreqs
                    {
                        Bands = new[] { "GpsL1", "GlnL1", "GpsL1" },
                        MinFreq = new[] { 1565420.0, 1598000, 1565420 },
                        FreqSteps = new[] { 10.0, -5, 10 }
                    }
                }
            };
            _model.InitDyn(specParams, 5);
            var devices = new[] { new Device { _symbol = CommunInerfaceType.Blt, _state = ComInterfaceState.on } };
            _model.InitAdditional(new SpectrumCondition(), devices, new DateTime(2026, 3, 4, 5, 0, 0, DateTimeKind.Utc), "16-09/4");

            // Point 2 never arrives.
            Post(_model.SpecAction, Value(0, 100, 90, 110));
            Post(_model.SpecAction, Value(1, 101, 91, 111));
            Post(_model.SpecAction, Value(3, 103, 93, 113));
            _model.SpecAction.Complete();
            await _model.Complete();

            var sats = new AntSatellites();
            sats.Add(new SatInfo { SatSys = SatSystem.GPS, Num = 5, Elev = 90, Sn1 = 44, Sn2 = 41 });
            sats.Add(new SatInfo { SatSys = SatSystem.GPS, Num = 7, Elev = 30, Sn1 = 40 });
            sats.Add(new SatInfo { SatSys = SatSystem.GLO, Num = 2, Elev = 45, Sn1 = 48 });
            sats.Add(new SatInfo { SatSys = SatSystem.GPS, Num = 9, Sn1 = 20 });
            _model.EpochUpdate(sats);
            var gpsStat = new SpectrumStatistic();
            var glnStat = new SpectrumStatistic();
            _model.StatisticUpdate(new[] { new[] { gpsStat, glnStat } });

            var end = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            var info = new ReceiverSpectrumInfo(new RcSettings { Model = "Sigma", Serial = "SN123" });
            var spectrum = Assert.IsType<ReceiverSpectrum>(_model.GetSpectrumToSave(info, end, "16-09/4"));
            Assert.Equal("16-09/4", spectrum.title);
            Assert.Equal(end, spectrum.EndDate);
            Assert.Equal(new[] { "GpsL1", "GlnL1" }, spectrum.Spectrums.Select(b => b.Band));
            Assert.Null(spectrum.AntSpectra);

            var gps = spectrum.Spectrums.First();
            var gln = spectrum.Spectrums.Last();
            // The missing point is a NaN gap; the second half of GpsL1 follows from point 3 on.
            Assert.Equal(new[] { 100, 101, double.NaN, 103 }, gps.SpectrumPoints.Select(p => p.Spec));
            Assert.Equal(new[] { 90, 91, double.NaN, 93 }, gln.SpectrumPoints.Select(p => p.Spec));
            Assert.Equal(new[] { 3, 4, 6 }, gps.SpectrumWidePoints.Select(p => p.Number));
            Assert.Equal(new[] { 110.0, 111, 113 }, gps.SpectrumWidePoints.Select(p => p.Spec));
            Assert.Empty(gln.SpectrumWidePoints);
            Assert.Equal((1.0, 4.0), (gps.SpectrumPoints[0].AgcMin, gps.SpectrumPoints[0].AgcMax));
            Assert.Equal((6, 3), (gps.LastNum, gln.LastNum));
            Assert.Equal((1565420.0, 10.0, -5.0), (gps.MinFreqRaw, gps.FreqStepRaw, gln.FreqStepRaw));

            // GPS: SN 44 at the zenith is 6 dB short, SN 40 at 30 degrees 2.5; P 41 at the zenith 6.
            AssertSummary(gps.Summary.signal_summary, 2, 42, 60, 4.25);
            AssertSummary(gps.Summary.signal_summary_p, 1, 41, 90, 6);
            AssertSummary(gln.Summary.signal_summary, 1, 48, 45, 0);
            AssertSummary(gln.Summary.signal_summary_p, 0, 0, 0, 0);
            Assert.Same(gpsStat, gps.Statistic);
            Assert.Same(glnStat, gln.Statistic);
            Assert.Same(devices, Assert.IsType<ReceiverSpectrumInfo>(spectrum.receiver_info).devices);

            // The plot view was set up with the bands, told when they grew, and given the title.
            Assert.Equal(new[] { "GpsL1", "GlnL1" }, _plots.Inited.Select(b => b.Band));
            Assert.Contains("GpsL1", _plots.Maxed);
            Assert.Contains("GlnL1", _plots.Maxed);
            Assert.Equal("16-09/4", _plots.Title);

            // The capture written to the spectrum folder reads back with its devices and bands.
            _model.CreateSpectrFolder(_root.Path, "Sigma-2", "0001");
            _model.CashToFile("2026.03.04_05.06.07.spm", info, end, "16-09/4");
            var loaded = Assert.IsType<ReceiverSpectrumFull>(_model.LoadSpectrumFromFile(Path.Combine(_root.Path, "Sigma-2", "2026.03.04_05.06.07.spm")));
            var loadedDevice = Assert.Single(((ReceiverSpectrumInfo)loaded.receiver_info).devices);
            Assert.Equal((CommunInerfaceType.Blt, ComInterfaceState.on), (loadedDevice.symbol, loadedDevice.state));
            Assert.Equal("SN123", loaded.receiver_info.serial);
            Assert.Equal(gps.SpectrumPoints, loaded.Spectrums.First().SpectrumPoints);
            Assert.Equal(gps.SpectrumWidePoints, loaded.Spectrums.First().SpectrumWidePoints);
            Assert.Equal(42, loaded.Spectrums.First().Summary.signal_summary.av_sn);
        }

        [Fact]
        public async Task BandStreamFillsTheTraceOfItsModeAndIsCachedPerBand()
        {
            var specParams = new SpectrumParams
            {
                LastNum = 2,
                BandsFreqs = new[]
                {
                    new BandFreqs { Bands = new[] { "GpsL1", "GlnL1" }, MinFreq = new[] { 1565420.0, 1598000 }, FreqSteps = new[] { 10.0, -5 } }
                }
            };
            _model.InitDyn(specParams, new[] { "GlnL1" }, 5);
            _model.InitBandTargetBlock();

            Post(_model.SpecAction, Sweep("GlnL1", 'a', "filt", 7, 90, 91, 92));
            // The receiver sends the sweep again: the newer points replace the older ones.
            Post(_model.SpecAction, Sweep("GlnL1", 'a', "filt", 7, 95, 96, 97));
            Post(_model.SpecAction, Sweep("GlnL1", 'a', "ajm", 8, 60, 61, 62));
            // An antenna the receiver did not list and a band not collected are dropped.
            Post(_model.SpecAction, Sweep("GlnL1", 'c', "filt", 9, 1, 2, 3));
            Post(_model.SpecAction, Sweep("GpsL1", 'a', "filt", 9, 1, 2, 3));
            _model.SpecAction.Complete();
            await _model.Complete();

            Assert.Equal(1, _model.AntCount);
            _model.CreateSpectrFolder(_root.Path, "Sigma-2", "0001");
            _model.CreateBandFolder("2026.03.04_05.06.07");
            var gln = _model.CashBandToFile("GlnL1", false);

            Assert.Equal(new[] { 0, 1, 2 }, gln.SpectrumPoints.Select(p => p.Number));
            Assert.Equal(new[] { 95.0, 96, 97 }, gln.SpectrumPoints.Select(p => p.Spec));
            Assert.Equal(new[] { 60.0, 61, 62 }, gln.SpectrumAjmPoints.Select(p => p.Spec));
            Assert.Empty(gln.SpectrumChanPoints);
            Assert.Equal(2, gln.LastNum);
            Assert.True(gln.IsNotEmpty);
            var written = (SpectrumData)ConvertUtils.JsonDeserializeFromFile(typeof(SpectrumData),
                Path.Combine(_root.Path, "Sigma-2", "2026.03.04_05.06.07", "GlnL1.json"));
            Assert.Equal(gln.SpectrumPoints, written.SpectrumPoints);
            Assert.Equal(gln.SpectrumAjmPoints, written.SpectrumAjmPoints);
            Assert.False(written.NotAvailable);

            Assert.Null(_model.CashBandToFile("GpsL1", true));
            Assert.False(File.Exists(Path.Combine(_root.Path, "Sigma-2", "2026.03.04_05.06.07", "GpsL1.json")));
        }

        [Theory]
        [InlineData(90, 44, SatSystem.GPS, SignalCode.ca, 6)]
        [InlineData(30, 40, SatSystem.GPS, SignalCode.ca, 2.5)]
        [InlineData(90, 44, SatSystem.GPS, SignalCode.p, 3)]
        [InlineData(90, 40, SatSystem.SBAS, SignalCode.ca, 5)]
        [InlineData(-5, 30, SatSystem.GLO, SignalCode.ca, 5)]
        [InlineData(45, 48, SatSystem.GLO, SignalCode.ca, 0)]
        public void SnLossIsTheShortfallFromTheNominalSn(int el, int sn, SatSystem sys, SignalCode code, double loss)
        {
            var signal = new SignalInfo((byte)sn, (sbyte)el, sys, code);
            signal.GetSnLoss();
            Assert.Equal(loss, signal.SnLoss, 6);
        }

        private static void Post(ITargetBlock<ISpectrumValue[]> block, params ISpectrumValue[] values)
        {
            Assert.True(block.Post(values));
        }

        private static SpectrumValue Value(int num, params short[] spect)
        {
            return new SpectrumValue
            {
                Num = num,
                Spect = spect,
                MinAgc = spect.Select((s, i) => (byte)(i + 1)).ToArray(),
                MaxAgc = spect.Select((s, i) => (byte)(i + 4)).ToArray()
            };
        }

        private static BandSpectrumValue[] Sweep(string band, char ant, string mode, int timeTag, params short[] points)
        {
            return points.Select((p, i) => new BandSpectrumValue
            {
                Num = i,
                Spect = new[] { p },
                MinAgc = new byte[0],
                Band = band,
                Ant = ant,
                LogPint = mode,
                TimeTag = timeTag
            }).ToArray();
        }

        private static void AssertSummary(EpochSignalSummary summary, double count, double sn, double el, double loss)
        {
            Assert.Equal(count, summary.sat_count);
            Assert.Equal(sn, summary.av_sn, 6);
            Assert.Equal(el, summary.av_el, 6);
            Assert.Equal(loss, summary.av_sn_loss, 6);
        }

        /// <summary>
        /// Stands for the live spectrum view: records what the model tells it.
        /// </summary>
        private sealed class LivePlots : ISpectrumDynControl, ISpectrumBandsControl
        {
            private readonly List<string> _maxed = new List<string>();

            public SpectrumData[] Inited { get; private set; } = new SpectrumData[0];

            public string[] Maxed
            {
                get { lock (_maxed) return _maxed.ToArray(); }
            }

            public string Title { get; private set; }

            public int NOut { get; set; }

            public CollectBandMode CollectMode { set { } }

            public char CurAnt { set { } }

            public void InitDyn(SpectrumData[] spectrumData, int nAver)
            {
                Inited = spectrumData;
            }

            public void SetMax(string band)
            {
                lock (_maxed) _maxed.Add(band);
            }

            public void InitAdditional(SpectrumCondition conditions, Device[] devices, DateTime date, string title = "GNSS spectrum")
            {
                Title = title;
            }

            public void Init(SpectrumData[] spectrumData, int nAver) { }
            public void SetNotAvailable(string band) { }
            public void SetDate(DateTime date) { }
            public void SetNotEmpty(string band, bool isNotEmpty) { }
            public void SetPath(string band, string path) { }
            public Task SelectItemAsync(string item, string tag = "") { return Task.FromResult(0); }
            public Task UpdateBandAsync(string band) { return Task.FromResult(0); }
            public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant) { }
            public void ShowPlots(SpectrumInfoBase receiverSpectrums) { }
            public void SelectBand(string band) { }
            public void UpdateBand(string band) { }
            public Task SavePlotsAsync(string path, string header) { return Task.FromResult(0); }
            public void ApplyFilter(SpectrumMode mode, int resolution) { }
            public void ClearFilters() { }
            public void AddHarmonic(DoubleOption harmonic) { }
            public void InitHarmonics(DoubleOption[] harmonics) { }
            public void ShowAgc(bool visibility) { }
            public void ShowFilt(bool visibility) { }
            public void ShowAjm(bool visibility) { }
            public void ShowMid(bool visibility) { }
            public void ShowHarm(bool visibility) { }
            public void FixYAxis(bool fix, int min, int max) { }
            public void SavePlots(string path, string header) { }
            public void Clear() { }
        }
    }
}
