using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GnssSpectraData;
using SpectraInterfaces;
using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// The spectra of several antennas: one SpectraTabControl (a tab per band) per antenna, the
    /// one of the selected antenna shown. Collection calls go to the antenna being collected
    /// (CurAnt), view calls to the antenna shown (Antenna), display settings to all.
    /// </summary>
    public partial class SpecrtaPlotsControl : UserControl, ISpectrumControl, ISpectrumPlotControl, ISpectrumPlotControlBase
    {
        private readonly List<SpectraTabControl> _plots = new List<SpectraTabControl>();

        private bool _showAgc = true;

        private bool _newSpec;

        private int _nAver = SpectrumInitParams.MinNAver;

        /// <summary>
        /// Points added by AddPointsDyn since the collected antenna was last redrawn.
        /// </summary>
        private int _sinceMax;

        private Task _lastUpdate = Task.FromResult(0);

        public SpecrtaPlotsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The trace AddPointsDyn fills: Signal the spectrum, Ajm and Channel their own traces.
        /// </summary>
        public CollectBandMode CollectMode { get; set; }

        /// <summary>
        /// Points AddPointsDyn adds before the collected antenna is redrawn.
        /// </summary>
        public int NOut { get; set; }

        public ObservableCollection<char> Antennas { get; } = new ObservableCollection<char>();

        /// <summary>
        /// The antenna shown.
        /// </summary>
        public char Antenna => antList.SelectedItem is char ant ? ant : Antennas.FirstOrDefault();

        /// <summary>
        /// The antenna being collected.
        /// </summary>
        public char CurAnt { get; set; }

        private SpectraTabControl Shown => plotHost.Content as SpectraTabControl ?? Plot(0);

        private SpectraTabControl Collected => Plot(AntIndex(CurAnt));

        /// <summary>
        /// One plot per antenna, lettered from 'a'; at least one.
        /// </summary>
        public void InitAnts(int antCount, bool agcVis, bool isNewSpectrum)
        {
            _showAgc = agcVis;
            _newSpec = isNewSpectrum;
            _plots.Clear();
            Antennas.Clear();
            plotHost.Content = null;
            EnsurePlots(Math.Max(1, antCount));
            antList.SelectedIndex = 0;
        }

        public void Init(SpectrumData[] spectrumData, int nAver, int ant = 0)
        {
            _nAver = nAver;
            InitPlot(Plot(ant), spectrumData);
        }

        public void InitDyn(SpectrumData[] spectrumData, int nAver, int ant = 0)
        {
            _nAver = nAver;
            _sinceMax = 0;
            if (spectrumData != null && spectrumData.Length > 0)
                Plot(ant).InitDyn(spectrumData, nAver);
            else
                Plot(ant).Clear();
        }

        /// <summary>
        /// A capture: per antenna when it has per-antenna spectra, else its bands on the first.
        /// </summary>
        public void Init(ReceiverSpectrum receiverSpectrum)
        {
            var antSpectra = receiverSpectrum.AntSpectra?.ToList();
            if (antSpectra != null && antSpectra.Count > 0)
            {
                for (int ant = 0; ant < antSpectra.Count; ant++)
                {
                    InitPlot(Plot(ant), antSpectra[ant]?.ToArray());
                }

                return;
            }

            InitPlot(Plot(0), receiverSpectrum.Spectrums?.ToArray());
        }

        /// <summary>
        /// Moves the collected points into the trace of CollectMode of each band, on the UI
        /// thread, and redraws the collected antenna every NOut points and at the end.
        /// </summary>
        public async Task AddPointsDyn(SpectrumDataWrapper[] spectrumData, List<SpectrumPoint>[] tmpPoints, bool isCompleted = false)
        {
            var mode = CollectMode;
            _lastUpdate = Dispatcher.InvokeAsync(() =>
            {
                int added = 0;
                for (int i = 0; i < Math.Min(spectrumData.Length, tmpPoints.Length); i++)
                {
                    TraceOf(spectrumData[i], mode).AddRange(tmpPoints[i]);
                    added = Math.Max(added, tmpPoints[i].Count);
                    tmpPoints[i].Clear();
                }

                _sinceMax += added;
                if (isCompleted || _sinceMax >= Math.Max(1, NOut))
                {
                    _sinceMax = 0;
                    Collected.SetMaxSync();
                }
            }).Task;

            await _lastUpdate;
        }

        /// <summary>
        /// Moves the points of the bands the receiver scans twice into their wide points.
        /// </summary>
        public void AddWideRanges(SpectrumDataWrapper[] spectrumData, Dictionary<string, List<SpectrumPoint>> tmpPointsToPaste)
        {
            if (tmpPointsToPaste == null)
                return;

            Dispatcher.Invoke(() =>
            {
                foreach (var paste in tmpPointsToPaste)
                {
                    var data = spectrumData.FirstOrDefault(d => d.Band == paste.Key);
                    if (data != null)
                    {
                        data.SpectrumWidePoints.AddRange(paste.Value);
                    }

                    paste.Value.Clear();
                }
            });
        }

        public void SetMax()
        {
            foreach (var plot in _plots)
            {
                plot.SetMax();
            }
        }

        public void SetMax(string band)
        {
            Collected.SetMax(band);
        }

        public Task SelectItemAsync(string item, string tag = "")
        {
            return Shown.SelectItemAsync(item, tag);
        }

        public Task UpdateBandAsync(string band)
        {
            return Collected.UpdateBandAsync(band);
        }

        /// <summary>
        /// 0 shows only the ajm trace, 1 only the filtered one, 2 both; other values change
        /// nothing.
        /// </summary>
        public void SelectAjmPlot(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    ShowAjm(true);
                    ShowFilt(false);
                    break;
                case 1:
                    ShowFilt(true);
                    ShowAjm(false);
                    break;
                case 2:
                    ShowAjm(true);
                    ShowFilt(true);
                    break;
            }
        }

        public void SetNotAvailable(string band)
        {
            Collected.SetNotAvailable(band);
        }

        public void SetNotEmpty(string band, bool isNotEmpty)
        {
            Collected.SetNotEmpty(band, isNotEmpty);
        }

        public void SetPath(string band, string path)
        {
            Collected.SetPath(band, path);
        }

        public void ShowPlots(SpectrumInfoBase receiverSpectrums)
        {
            if (receiverSpectrums is ReceiverSpectrum receiverSpectrum)
            {
                Init(receiverSpectrum);
            }
        }

        /// <summary>
        /// The band files of antenna ant: in its subfolder ('a', 'b', ...) of a multi-antenna
        /// cache, else in folderPath. The flags of each tab come from its file.
        /// </summary>
        public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant = 0)
        {
            string folder = folderPath ?? string.Empty;
            string antFolder = Path.Combine(folder, ((char)('a' + ant)).ToString());
            if (Directory.Exists(antFolder))
            {
                folder = antFolder;
            }

            string[] bands = receiverSpectrum?.Bands ?? new string[0];
            if (bands.Length == 0)
            {
                Plot(ant).Clear();
                return;
            }

            var data = bands.Select(b => ReadBand(folder, b)).Where(d => d != null).ToList();
            Plot(ant).Init(bands,
                data.Where(d => d!.IsNotEmpty).Select(d => d!.Band).ToArray(),
                data.Where(d => d!.NotAvailable).Select(d => d!.Band).ToArray(),
                data.Where(d => d!.Ajm).Select(d => d!.Band).ToArray(),
                folder);
        }

        public void SelectBand(string band)
        {
            Shown.SelectBand(band);
        }

        public void UpdateBand(string band)
        {
            Collected.UpdateBand(band);
        }

        /// <summary>
        /// One report per antenna; with several antennas the letter is added to the file name
        /// ("run.pdf" gives "run_a.pdf", "run_b.pdf").
        /// </summary>
        public async Task SavePlotsAsync(string path, string header)
        {
            if (_plots.Count <= 1)
            {
                await Plot(0).SavePlotsAsync(path, header);
                return;
            }

            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            for (int ant = 0; ant < _plots.Count; ant++)
            {
                string antPath = Path.Combine(folder,
                    Path.GetFileNameWithoutExtension(path) + "_" + Antennas[ant] + Path.GetExtension(path));
                await _plots[ant].SavePlotsAsync(antPath, header);
            }
        }

        public void SavePlots(string path, string header)
        {
            foreach (var plot in _plots)
            {
                plot.SavePlots(path, header);
            }
        }

        /// <summary>
        /// Empty bands of each antenna, from the receiver's band list, before any point arrives.
        /// </summary>
        public void InitByBands(SpectrumParams spectrumParams)
        {
            for (int ant = 0; ant < spectrumParams.BandsFreqs.Length; ant++)
            {
                var bandFreq = spectrumParams.BandsFreqs[ant];
                var data = bandFreq.Bands.Select((band, ind) => new SpectrumData
                {
                    Band = band,
                    MinFreqRaw = bandFreq.MinFreq[ind],
                    FreqStepRaw = bandFreq.FreqSteps != null && bandFreq.FreqSteps.Length > ind ? bandFreq.FreqSteps[ind] : 0,
                    Ajm = bandFreq.AjmBands != null && bandFreq.AjmBands.Length > ind && bandFreq.AjmBands[ind] && spectrumParams.AjmMode
                }).ToArray();
                Init(data, _nAver, ant);
            }
        }

        /// <summary>
        /// Waits for the last AddPointsDyn, then redraws every antenna.
        /// </summary>
        public async Task Complete()
        {
            await _lastUpdate;
            _sinceMax = 0;
            SetMax();
        }

        public void Clear()
        {
            foreach (var plot in _plots)
            {
                plot.Clear();
            }
        }

        public void AddHarmonic(DoubleOption harmonic)
        {
            foreach (var plot in _plots)
            {
                plot.AddHarmonic(harmonic);
            }
        }

        public void InitHarmonics(DoubleOption[] harmonics)
        {
            foreach (var plot in _plots)
            {
                plot.InitHarmonics(harmonics);
            }
        }

        public void ShowAgc(bool visibility)
        {
            _showAgc = visibility;
            foreach (var plot in _plots)
            {
                plot.ShowAgc(visibility);
            }
        }

        public void ShowFilt(bool visibility)
        {
            foreach (var plot in _plots)
            {
                plot.ShowFilt(visibility);
            }
        }

        public void ShowAjm(bool visibility)
        {
            foreach (var plot in _plots)
            {
                plot.ShowAjm(visibility);
            }
        }

        public void ShowMid(bool visibility)
        {
            foreach (var plot in _plots)
            {
                plot.ShowMid(visibility);
            }
        }

        public void ShowHarm(bool visibility)
        {
            foreach (var plot in _plots)
            {
                plot.ShowHarm(visibility);
            }
        }

        public void FixYAxis(bool fix, int min, int max)
        {
            foreach (var plot in _plots)
            {
                plot.FixYAxis(fix, min, max);
            }
        }

        public void ApplyFilter(SpectrumMode mode, int resolution)
        {
            foreach (var plot in _plots)
            {
                plot.ApplyFilter(mode, resolution);
            }
        }

        public void ClearFilters()
        {
            foreach (var plot in _plots)
            {
                plot.ClearFilters();
            }
        }

        public void ShowCalibTip()
        {
            Shown.ShowCalibTip();
        }

        private static int AntIndex(char ant)
        {
            return ant < 'a' ? 0 : ant - 'a';
        }

        private SpectraTabControl Plot(int ant)
        {
            EnsurePlots(Math.Max(0, ant) + 1);
            return _plots[Math.Max(0, ant)];
        }

        /// <summary>
        /// Adds plots up to count; with enough of them it touches nothing, so collection calls
        /// may come from another thread.
        /// </summary>
        private void EnsurePlots(int count)
        {
            if (_plots.Count >= count)
                return;

            while (_plots.Count < count)
            {
                _plots.Add(new SpectraTabControl(_showAgc, _newSpec));
                Antennas.Add((char)('a' + Antennas.Count));
            }

            antList.Visibility = _plots.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            if (plotHost.Content == null)
            {
                plotHost.Content = _plots[0];
            }
        }

        private void InitPlot(SpectraTabControl plot, SpectrumData[]? spectrumData)
        {
            if (spectrumData != null && spectrumData.Length > 0)
                plot.Init(spectrumData, _nAver);
            else
                plot.Clear();
        }

        private static List<SpectrumPoint> TraceOf(SpectrumData data, CollectBandMode mode)
        {
            switch (mode)
            {
                case CollectBandMode.ajm:
                    return data.SpectrumAjmPoints;
                case CollectBandMode.chan:
                    return data.SpectrumChanPoints;
                default:
                    return data.SpectrumPoints;
            }
        }

        private static SpectrumData? ReadBand(string folder, string band)
        {
            string path = Path.Combine(folder, band + ".json");
            if (!File.Exists(path))
                return null;

            try
            {
                return ConvertUtils.JsonDeserializeFromFile(typeof(SpectrumData), path) as SpectrumData;
            }
            catch (Exception)
            {
                // not readable: the tab is shown as empty
                return null;
            }
        }

        private void AntList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int ind = antList.SelectedIndex;
            if (ind >= 0 && ind < _plots.Count)
            {
                plotHost.Content = _plots[ind];
            }
        }
    }
}
