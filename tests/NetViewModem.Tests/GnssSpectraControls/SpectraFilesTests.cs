using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GnssSpectraControls;
using GnssSpectraData;
using SpectraInterfaces;
using NetViewModem.Tests.UtilitiesTests;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.GnssSpectraControlsTests
{
    /// <summary>
    /// Saved GNSS spectra (.spm) through SpectraViewModel as the spectrum screens use it: save,
    /// open (per-band cache), step through a folder, and refuse what is not a spectrum.
    /// </summary>
    public class SpectraFilesTests : IDisposable
    {
        private readonly TempFolder _root = new TempFolder();

        private readonly ShownPlots _plots = new ShownPlots();

        private readonly SpectraViewModel _model;

        public SpectraFilesTests()
        {
            _model = new SpectraViewModel { SpecContol = _plots };
        }

        public void Dispose()
        {
            _root.Dispose();
        }

        [Fact]
        public void SpectrumSavedAsJsonLoadsBackEqual()
        {
            _model.CreateSpectrFolder(_root.Path, "Sigma-2", "0001");
            var saved = Capture("16-09/4", new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc));
            _model.CashToFile("2026.03.04_05.06.07.spm", saved);
            string path = Path.Combine(_root.Path, "Sigma-2", "2026.03.04_05.06.07.spm");

            var loaded = Assert.IsType<ReceiverSpectrum>(_model.LoadSpectrumFromFile(path));
            Assert.Equal(saved.title, loaded.title);
            Assert.Equal(saved.date, loaded.date);
            Assert.Equal("Sigma", loaded.receiver_info.model);
            Assert.Equal("SN123", loaded.receiver_info.serial);
            Assert.Equal("4.1", loaded.receiver_info.fw_version);
            AssertSameBands(saved.Spectrums, loaded.Spectrums);

            // Opening the capture caches one file per band beside it and shows those bands.
            _model.LoadFromFile(path);
            string cache = Path.Combine(_root.Path, "Sigma-2", "2026.03.04_05.06.07");
            foreach (var name in new[] { "GpsL1.json", "GlnL1.json", "info.json", "stat.json", "receiver.json" })
                Assert.True(File.Exists(Path.Combine(cache, name)), name);
            var shown = Assert.Single(_plots.Shown);
            Assert.Equal(new[] { "GpsL1", "GlnL1" }, shown.Bands.Bands);
            Assert.Equal(cache, shown.Folder);
            Assert.Equal("2026.03.04_05.06.07", _model.FileName);
            Assert.Contains("S/N: SN123", _model.PdfHeader);
            AssertSameBands(saved.Spectrums, shown.Bands.Bands.Select(b =>
                (SpectrumData)ConvertUtils.JsonDeserializeFromFile(typeof(SpectrumData), Path.Combine(cache, b + ".json"))));
        }

        [Fact]
        public void OpeningAgainReadsTheBandCacheNotTheCapture()
        {
            _model.CreateSpectrFolder(_root.Path, "Sigma-2", "0001");
            _model.CashToFile("run1.spm", Capture("run1", DateTime.UtcNow));
            string path = Path.Combine(_model.SpectrumFolder, "run1.spm");
            _model.LoadFromFile(path);

            // The capture is spoiled, but its cache folder exists, so the bands and the receiver
            // details come from the cache.
            File.WriteAllText(path, "spoiled");
            _plots.Shown.Clear();
            _model.LoadFromFile(path);

            Assert.Equal(new[] { "GpsL1", "GlnL1" }, Assert.Single(_plots.Shown).Bands.Bands);
            Assert.Contains("Model: Sigma", _model.PdfHeader);
        }

        [Fact]
        public void NavigationGoesFirstNextLast()
        {
            string folder = FolderWith("2026.01.01_00.00.02", "2026.01.01_00.00.01", "2026.01.01_00.00.03");

            // A new navigation with no kept position opens the last (newest) spectrum.
            _model.SetNewCashNavigation();
            Assert.Equal(3, _model.Count());
            Assert.Equal(2, _model.CurrentNumber());
            Assert.True(_model.IsLast());
            Assert.Equal("2026.01.01_00.00.03", _model.FileName);

            _model.LoadFirst();
            Assert.True(_model.IsFirst());
            Assert.Equal("2026.01.01_00.00.01", _model.FileName);
            Assert.Equal(Path.Combine(folder, "2026.01.01_00.00.01.spm"), _model.Navigation.CurrentPath());
            Assert.Equal("Sigm_2026.01.01_00.00.01", _model.GetSaveToName());

            _model.LoadPrevious();
            Assert.Equal(0, _model.CurrentNumber());

            _model.LoadNext();
            Assert.Equal(1, _model.CurrentNumber());
            Assert.Equal("2026.01.01_00.00.02", _model.FileName);
            Assert.False(_model.IsFirst() || _model.IsLast());

            _model.LoadLast();
            _model.LoadNext();
            Assert.True(_model.IsLast());
            Assert.Equal("2026.01.01_00.00.03", _model.FileName);
            Assert.Equal(4, _plots.Shown.Count);
        }

        [Fact]
        public void RebuiltNavigationReopensTheKeptSpectrum()
        {
            FolderWith("a", "b", "c");
            _model.SetNewCashNavigation();
            _model.Load(1);

            // ClearAll keeps the position; the rebuilt navigation reopens it.
            _model.ClearAll();
            Assert.Null(_model.Navigation);
            _model.SetNewCashNavigation();
            Assert.Equal(1, _model.CurrentNumber());
            Assert.Equal("b", _model.FileName);

            // Without a kept position the last one opens.
            _model.ClearAll();
            _model.ClearNavCash();
            _model.SetNewCashNavigation();
            Assert.Equal("c", _model.FileName);
        }

        [Fact]
        public void EmptyFolderGivesNothingToNavigate()
        {
            _model.CreateSpectrFolder(_root.Path, null, "empty");
            _model.SetNewCashNavigation();

            Assert.NotNull(_model.Navigation);
            Assert.Equal(0, _model.Count());
            Assert.Equal(-1, _model.CurrentNumber());
            Assert.Null(_model.Navigation.CurrentPath());
            _model.LoadNext();
            _model.LoadLast();
            Assert.False(_model.IsFirst() || _model.IsLast());
            Assert.Null(_model.FileName);
            Assert.Empty(_plots.Shown);
        }

        [Fact]
        public void FileOfAnotherFormatIsNotOpened()
        {
            _model.CreateSpectrFolder(_root.Path, "other", "id");
            string path = Path.Combine(_model.SpectrumFolder, "notes.spm");
            File.WriteAllText(path, "Model: Sigma, not a spectrum");
            File.WriteAllText(Path.Combine(_model.SpectrumFolder, "report.pdf"), "%PDF-1.4");

            Assert.Null(_model.LoadSpectrumFromFile(path));
            _model.LoadFromFile(path);
            Assert.False(Directory.Exists(Path.Combine(_model.SpectrumFolder, "notes")));

            // Navigation lists only .spm files; the one it finds is not opened either.
            _model.SetNewCashNavigation();
            Assert.Equal(1, _model.Count());
            Assert.Null(_model.FileName);
            Assert.Empty(_plots.Shown);
        }

        [Fact]
        public void WithoutFolderNavigationIsLeftAsItIs()
        {
            _model.SetNewCashNavigation();
            Assert.Null(_model.Navigation);
            Assert.Equal(0, _model.Count());
            Assert.False(_model.IsLast());
        }

        private string FolderWith(params string[] names)
        {
            _model.CreateSpectrFolder(_root.Path, "Sigma-2", "0001");
            foreach (var name in names)
                _model.CashToFile(name + ".spm", Capture(name, DateTime.UtcNow));
            return _model.SpectrumFolder;
        }

        private static ReceiverSpectrum Capture(string title, DateTime date)
        {
            return new ReceiverSpectrum
            {
                title = title,
                date = date,
                receiver_info = new ReceiverSpectrumInfoBase { model = "Sigma", serial = "SN123", fw_version = "4.1", board_ver = "B" },
                conditions = new SpectrumCondition(),
                Spectrums = new List<SpectrumData>
                {
                    Band("GpsL1", 1565420, 10, new[] { 120.0, 135.5, 410.0 }),
                    Band("GlnL1", 1598000, -5, new[] { 90.0, double.NaN })
                }
            };
        }

        private static SpectrumData Band(string name, double minFreqRaw, double stepRaw, double[] specs)
        {
            return new SpectrumData
            {
                Band = name,
                MinFreqRaw = minFreqRaw,
                FreqStepRaw = stepRaw,
                LastNum = specs.Length - 1,
                SpectrumPoints = specs.Select((s, i) => new SpectrumPoint
                {
                    Number = i,
                    Spec = s,
                    AgcMin = i,
                    AgcMax = double.IsNaN(s) ? double.NaN : 40 + i
                }).ToList()
            };
        }

        private static void AssertSameBands(IEnumerable<SpectrumData> expected, IEnumerable<SpectrumData> actual)
        {
            var e = expected.ToList();
            var a = actual.ToList();
            Assert.Equal(e.Count, a.Count);
            for (int i = 0; i < e.Count; i++)
            {
                Assert.Equal(e[i].Band, a[i].Band);
                Assert.Equal(e[i].MinFreqRaw, a[i].MinFreqRaw);
                Assert.Equal(e[i].FreqStepRaw, a[i].FreqStepRaw);
                Assert.Equal(e[i].LastNum, a[i].LastNum);
                Assert.Equal(e[i].SpectrumPoints, a[i].SpectrumPoints);
            }
        }

        /// <summary>
        /// Stands for the spectrum view: records which bands the model asks it to show.
        /// </summary>
        private sealed class ShownPlots : ISpectrumControl, ISpectrumPlotControl, ISpectrumPlotControlBase
        {
            public List<(ReceiverSpectrumBands Bands, string Folder)> Shown { get; } = new List<(ReceiverSpectrumBands, string)>();

            public int NOut { get; set; }

            public CollectBandMode CollectMode { set { } }

            public char CurAnt { set { } }

            public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant)
            {
                Shown.Add((receiverSpectrum, folderPath));
            }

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
