/*
 * Shows GNSS receiver spectra loaded from a spectrum file and controls how the plot control
 * presents them. LoadFromFile unpacks a file into a sibling folder with the same name as the file,
 * without its extension, holding per-band JSON, info, statistics and receiver JSON files. Later
 * loads of the same file read those cached JSON files instead of parsing the source again. Either
 * way the data reaches the plot control through CompeteLoading or CompeteMultiAntLoading, then
 * FileLoaded, ShowPlots and AjustPresentation. The display options (Y-axis limits, mid line, AGC,
 * harmonics) are held here and pushed to SpecContol on change and after every load.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AuxControls;
using GnssSpectraData;
using LocalResources.Properties;
using SpectraInterfaces;
using Utilities;

namespace GnssSpectraControls
{
    public class SpectraViewModel : SpectraViewModelBase, ISpectrumPlotControl, IFilter
    {
        /// <summary>
        /// Ten harmonic markers with F4 and F8 on by default. AjustPresentation hands the whole
        /// array to the control after each load.
        /// </summary>
        public DoubleOption[] Harmonics { get; } = new DoubleOption[]
        {
            new DoubleOption() {Checked = false, Description = "F1", Value = 0.375},
            new DoubleOption() {Checked = false, Description = "F2", Value = 19.2},
            new DoubleOption() {Checked = false, Description = "F3", Value = 25},
            new DoubleOption() {Checked = true, Description = "F4", Value = 30.875},
            new DoubleOption() {Checked = false, Description = "F5", Value = 60},
            new DoubleOption() {Checked = false, Description = "F6", Value = 1.5},
            new DoubleOption() {Checked = false, Description = "F7", Value = 20},
            new DoubleOption() {Checked = true, Description = "F8", Value = 26},
            new DoubleOption() {Checked = false, Description = "F9", Value = 31},
            new DoubleOption() {Checked = false, Description = "F10", Value = 61}
        };

        public IReceiverSpectrumInfo RecInfo { get; set; }

        /// <summary>
        /// Builds five lines joined by Environment.NewLine and formatted with the invariant
        /// culture, for the PDF export in SavePlotsAsync. The Date line shows FileName, which
        /// CompeteLoading sets to the loaded file's name without its extension. Returns an empty
        /// string while no receiver info is loaded, for example after Clear.
        /// </summary>
        public virtual string PdfHeader
        {
            get
            {
                if (RecInfo == null)
                {
                    return string.Empty;
                }
                return string.Join(Environment.NewLine,
                    string.Format(CultureInfo.InvariantCulture, "Model: {0}", RecInfo.model),
                    string.Format(CultureInfo.InvariantCulture, "Board: {0}", RecInfo.board_ver),
                    string.Format(CultureInfo.InvariantCulture, "S/N: {0}", RecInfo.serial),
                    string.Format(CultureInfo.InvariantCulture, "FW: {0}", RecInfo.fw_version),
                    string.Format(CultureInfo.InvariantCulture, "Date: {0}", FileName));
            }
        }

        /// <summary>
        /// The Y-axis limits and the fix flag below start at -60, 5 and off. Each setter returns
        /// early on an unchanged value; otherwise it re-sends all three to the control through
        /// FixYAxis(). Nothing here keeps YMin below YMax.
        /// </summary>
        private int _yMin = -60;
        public int YMin
        {
            get { return _yMin; }
            set
            {
                if (_yMin == value)
                {
                    return;
                }
                _yMin = value;
                FixYAxis();
            }
        }

        private int _yMax = 5;
        public int YMax
        {
            get { return _yMax; }
            set
            {
                if (_yMax == value)
                {
                    return;
                }
                _yMax = value;
                FixYAxis();
            }
        }

        private bool _yFix = false;
        public bool YFix
        {
            get { return _yFix; }
            set
            {
                if (_yFix == value)
                {
                    return;
                }
                _yFix = value;
                FixYAxis();
            }
        }

        /// <summary>
        /// The Mid and IsAgc setters work the same way, forwarding a changed value through
        /// ShowMid() or ShowAgc().
        /// </summary>
        private bool _mid = true;
        public bool Mid
        {
            get { return _mid; }
            set
            {
                if (_mid == value)
                {
                    return;
                }
                _mid = value;
                ShowMid();
            }
        }

        private bool _isAgc = true;
        public bool IsAgc
        {
            get { return _isAgc; }
            set
            {
                if (_isAgc == value)
                {
                    return;
                }
                _isAgc = value;
                ShowAgc();
            }
        }

        private int _nOut = 0;

        public CollectBandMode CollectMode { get; set; }
        /// <summary>
        /// Unlike the other option setters, this one has no equality check. It forwards every
        /// assignment to the control, but only when a control is attached.
        /// </summary>
        public int NOut
        {
            get { return _nOut; }
            set
            {
                _nOut = value;
                if (SpecContol != null)
                {
                    SpecContol.NOut = value;
                }
            }
        }

        /// <summary>
        /// The sibling folder acts as a cache. Example: "C:\x\run1.spm" uses "C:\x\run1"; if that
        /// folder is missing or has no files directly inside it, the file is parsed and the cache
        /// is written. Otherwise receiver.json and info.json (or, failing that, multi_info.json)
        /// are read back. A cached folder with neither info file loads no plots.
        /// </summary>
        public override void LoadFromFile(string filePath)
        {
            Clear();
            string folderName = Path.GetFileNameWithoutExtension(filePath);
            SpectrumDataFolder = Path.Combine(Path.GetDirectoryName(filePath), folderName);
            if (!Directory.Exists(SpectrumDataFolder) || Directory.GetFiles(SpectrumDataFolder).Length == 0)
            {
                ISpectrumInfo spec = LoadSpectrumFromFile(filePath);
                // An unreadable file yields null from the deserializer and stops here, before the
                // cache folder is created, so no partial cache is left behind.
                if (!(spec is ReceiverSpectrum rs))
                {
                    return;
                }
                Directory.CreateDirectory(SpectrumDataFolder);
                RecInfo = SaveReceiverInfoToFile(rs.receiver_info, SpectrumDataFolder);
                // A non-empty AntSpectra selects the multi-antenna layout; otherwise the
                // single-antenna files are written.
                if (rs.AntSpectra != null && rs.AntSpectra.Count() > 0)
                {
                    ConvertMultiToSeparateBand(SpectrumDataFolder, rs);
                    var recSpectra = SaveMultiInfoToFile(rs, SpectrumDataFolder);
                    SaveMultiAntStatisticToFile(rs, SpectrumDataFolder);
                    CompeteMultiAntLoading(recSpectra, RecInfo, filePath);
                }
                else
                {
                    ConvertToSeparateBand(SpectrumDataFolder, rs);
                    var recSpectra = SaveInfoToFile(rs, SpectrumDataFolder);
                    SaveStatisticToFile(rs, SpectrumDataFolder);
                    CompeteLoading(recSpectra, RecInfo, filePath);
                }
            }
            else
            {
                string receiverPath = Path.Combine(SpectrumDataFolder, "receiver.json");
                if (File.Exists(receiverPath))
                {
                    RecInfo = DeserializeReceiverInfoJson(receiverPath);
                }
                string infoPath = Path.Combine(SpectrumDataFolder, "info.json");
                if (File.Exists(infoPath))
                {
                    var recSpectra = ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrumBands), infoPath) as ReceiverSpectrumBands;
                    CompeteLoading(recSpectra, RecInfo, filePath);
                }
                else
                {
                    string infoMultiPath = Path.Combine(SpectrumDataFolder, "multi_info.json");
                    if (File.Exists(infoMultiPath))
                    {
                        var recSpectra = ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrumBands[]), infoMultiPath) as ReceiverSpectrumBands[];
                        CompeteMultiAntLoading(recSpectra, RecInfo, filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one "&lt;Band&gt;.json" per spectrum. InnerBands is filled only for complex bands
        /// and lists the other spectra whose ranges intersect it. For example, a complex band
        /// overlapping two narrower bands gets those two band names, while a band that is not
        /// complex gets an empty array.
        /// </summary>
        protected void ConvertToSeparateBand(string folderPath, ReceiverSpectrum rs)
        {
            foreach (var s in rs.Spectrums)
            {
                s.InnerBands = rs.Spectrums.Where(ss => ss != s && s.IsComplexBand && s.IsIntersected(ss)).Select(ss => ss.Band).ToArray();
                ConvertUtils.JsonSerializeToFile(s, Path.Combine(folderPath, s.Band + ".json"));
            }
        }

        /// <summary>
        /// Each antenna gets its own subfolder named by a letter counted up from 'a', so the third
        /// antenna's bands go to "c\&lt;Band&gt;.json".
        /// </summary>
        protected void ConvertMultiToSeparateBand(string folderPath, ReceiverSpectrum rs)
        {
            char ind = 'a';
            foreach (var sp in rs.AntSpectra)
            {
                string antFolderPath = Path.Combine(folderPath, ind.ToString());
                Directory.CreateDirectory(antFolderPath);
                foreach (var s in sp)
                {
                    ConvertUtils.JsonSerializeToFile(s, Path.Combine(antFolderPath, s.Band + ".json"));
                }
                ind++;
            }
        }

        protected void CompeteLoading(ReceiverSpectrumBands bandSpectra, IReceiverSpectrumInfo recInfo, string filePath)
        {
            FileName = Path.GetFileNameWithoutExtension(filePath);
            FilePath = filePath;
            FileLoaded(bandSpectra);
            InitAdditional(recInfo, bandSpectra.Conditions, bandSpectra.Date);
        }

        /// <summary>
        /// The antenna index starts at 0 and goes up by one per entry in bandSpectra, matching the
        /// order of the subfolders. InitAdditional runs once per antenna with that antenna's
        /// conditions and date.
        /// </summary>
        protected void CompeteMultiAntLoading(ReceiverSpectrumBands[] bandSpectra, IReceiverSpectrumInfo recInfo, string filePath)
        {
            int ant = 0;
            foreach (var bs in bandSpectra)
            {
                FileName = Path.GetFileNameWithoutExtension(filePath);
                FilePath = filePath;
                FileLoaded(bs, ant++);
                InitAdditional(recInfo, bs.Conditions, bs.Date);
            }
        }

        /// <summary>
        /// After loading, SpectrumFolder is emptied, so a following SaveToAll finds no folder and
        /// falls back to SaveToFile.
        /// </summary>
        internal void GetFromFile(string fileName)
        {
            ClearAll();
            LoadFromFile(fileName);
            SpectrumFolder = string.Empty;
            Navigation = null;
        }

        /// <summary>
        /// Any read or parse failure is turned into null, which LoadFromFile treats as "not a
        /// receiver spectrum".
        /// </summary>
        protected virtual ISpectrumInfo DeserializeReceiverSpectrumsJson(string filePath)
        {
            try
            {
                return ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrum), filePath) as ReceiverSpectrum;
            }
            catch (Exception)
            {
                // not readable, may be next version
                return null;
            }
        }

        /// <summary>
        /// RecInfo can also end up null through this catch, and PdfHeader then returns an empty
        /// string.
        /// </summary>
        protected virtual IReceiverSpectrumInfo DeserializeReceiverInfoJson(string filePath)
        {
            try
            {
                return ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrumInfoBase), filePath) as ReceiverSpectrumInfoBase;
            }
            catch (Exception)
            {
                // not readable, may be next version
                return null;
            }
        }

        public override ISpectrumInfo LoadSpectrumFromFile(string filePath)
        {
            return DeserializeReceiverSpectrumsJson(filePath);
        }

        /// <summary>
        /// With one argument, overload resolution picks this method rather than the one with the
        /// optional parameter; both plot antenna 0 the same way.
        /// </summary>
        public virtual void FileLoaded(ReceiverSpectrumBands receiverSpectrum)
        {
            ShowBandPlots(receiverSpectrum, 0);
            AjustPresentation();
        }

        public virtual void FileLoaded(ReceiverSpectrumBands receiverSpectrum, int ant = 0)
        {
            ShowBandPlots(receiverSpectrum, ant);
            AjustPresentation();
        }

        protected void ShowBandPlots(ReceiverSpectrumBands receiverSpectrum, int ant = 0)
        {
            ShowPlots(receiverSpectrum, SpectrumDataFolder, ant);
        }

        /// <summary>
        /// Re-applies the stored display options after new plots are shown, so the plots do not
        /// need the options reset.
        /// </summary>
        public void AjustPresentation()
        {
            FixYAxis();
            ShowMid();
            ShowAgc();
            InitHarmonics(Harmonics);
        }

        /// <summary>
        /// Does nothing until a file has been loaded and FilePath set.
        /// </summary>
        public virtual void SaveToFile()
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                return;
            }
            UIUtilities.SaveToFile(FilePath, GetSaveToName(), "Spm file|*.spm");
        }

        public virtual string GetPdfReportPath()
        {
            return string.IsNullOrEmpty(FilePath) ? string.Empty :
                UIUtilities.GetSaveFilePath(Path.GetFileNameWithoutExtension(FilePath),
                                    Resources.SpectrumsString,
                                    SpectraViewModelBase.LastPathFolder, "PDF file|*.pdf");
        }

        /// <summary>
        /// Copies the whole spectrum folder when one exists; otherwise it saves only the single
        /// loaded file.
        /// </summary>
        public virtual void SaveToAll()
        {
            if (!Directory.Exists(SpectrumFolder))
            {
                SaveToFile();
                return;
            }

            UIUtilities.CopyFolderContentToFolder(SpectrumFolder);
        }

        public async Task SavePlotsAsync(string path)
        {
            await SavePlotsAsync(path, SpecContol, PdfHeader);
        }

        /// <summary>
        /// LastPathFolder is updated only after the control finishes writing. If the control
        /// throws, the previous folder is kept.
        /// </summary>
        public virtual async Task SavePlotsAsync(string path, ISpectrumControl control, string header)
        {
            await control.SavePlotsAsync(path, header);
            LastPathFolder = Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Returns an empty string when no parent folder is chosen; otherwise it returns
        /// "&lt;chosen&gt;\&lt;folder&gt;", creating that folder if needed.
        /// </summary>
        public static string GetPath(string folder)
        {
            string filePath = UIUtilities.GetNewSaveFolderPath(folder);
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }
            string path = Path.Combine(filePath, folder);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public void SelectBand(string b)
        {
            SpecContol.SelectBand(b);
        }

        public void UpdateBand(string b)
        {
            SpecContol.UpdateBand(b);
        }

        /// <summary>
        /// 0 shows only the AJM plot, 1 only the filtered plot, and 2 both; any other index leaves
        /// both unchanged.
        /// </summary>
        public void SelectAjmPlot(int index)
        {
            switch (index)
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

        public void AddHarmonic(DoubleOption harmonic)
        {
            ((ISpectrumPlotControl)SpecContol).AddHarmonic(harmonic);
        }

        public void InitHarmonics(DoubleOption[] harmonics)
        {
            ((ISpectrumPlotControl)SpecContol).InitHarmonics(harmonics);
        }

        /// <summary>
        /// Setting IsAgc already forwards a changed value through ShowAgc(), so a changed value
        /// reaches the control twice and an unchanged one once.
        /// </summary>
        public void ShowAgc(bool visibility)
        {
            IsAgc = visibility;
            ((ISpectrumPlotControl)SpecContol).ShowAgc(visibility);
        }

        public void ShowAgc()
        {
            ((ISpectrumPlotControl)SpecContol).ShowAgc(IsAgc);
        }

        public void ShowFilt(bool visibility)
        {
            ((ISpectrumPlotControl)SpecContol).ShowFilt(visibility);
        }

        public void ShowAjm(bool visibility)
        {
            ((ISpectrumPlotControl)SpecContol).ShowAjm(visibility);
        }

        public void ShowMid(bool visibility)
        {
            ((ISpectrumPlotControl)SpecContol).ShowMid(visibility);
        }

        public void ShowMid()
        {
            ((ISpectrumPlotControl)SpecContol).ShowMid(Mid);
        }

        /// <summary>
        /// The harmonic switch drives the harmonic markers on the control.
        /// </summary>
        public void ShowHarm(bool visibility)
        {
            ((ISpectrumPlotControl)SpecContol).ShowHarm(visibility);
        }

        public void ShowPlots(SpectrumInfoBase receiverSpectrums, int ant = 0)
        {
            SpecContol.ShowPlots(receiverSpectrums);
        }

        public void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant = 0)
        {
            SpecContol.ShowPlots(receiverSpectrum, folderPath, ant);
        }

        /// <summary>
        /// Does nothing in this class. The load paths call it after the plots are shown, passing
        /// the receiver info with each band set's conditions and date.
        /// </summary>
        public virtual void InitAdditional(IReceiverSpectrumInfo spectraInfo, SpectrumCondition conditions, DateTime dateTime)
        {
        }

        public void FixYAxis()
        {
            FixYAxis(YFix, YMin, YMax);
        }

        public void FixYAxis(bool fix, int min, int max)
        {
            ((ISpectrumPlotControl)SpecContol).FixYAxis(fix, min, max);
        }

        /// <summary>
        /// Points SpectrumDataFolder at a subfolder of SpectrumFolder. CashBandToFile writes there,
        /// so this must run before caching bands.
        /// </summary>
        public void CreateBandFolder(string name)
        {
            string path = Path.Combine(SpectrumFolder, name);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            SpectrumDataFolder = path;
        }

        /// <summary>
        /// Marks and writes the band only when GetSpectrumBandToSave returns data; in this class it
        /// always returns null, so nothing is written and null is returned.
        /// </summary>
        public virtual SpectrumData CashBandToFile(string band, bool notAvail)
        {
            var bs = GetSpectrumBandToSave(band);
            if (bs != null)
            {
                bs.NotAvailable = notAvail;
                ConvertUtils.JsonSerializeToFile(bs, Path.Combine(SpectrumDataFolder, band + ".json"));
            }
            return bs;
        }

        /// <summary>
        /// Keeps only band, statistic and summary per spectrum, in stat.json.
        /// </summary>
        public void SaveStatisticToFile(ReceiverSpectrum rs, string folderPath)
        {
            ConvertUtils.JsonSerializeToFile(rs.Spectrums.Select(bs => new BandStatistic
            {
                Band = bs.Band,
                Statistic = bs.Statistic,
                Summary = bs.Summary
            }), Path.Combine(folderPath, "stat.json"));
        }

        /// <summary>
        /// Flattens all antennas into one list, so a band name appears once per antenna in
        /// multi_stat.json.
        /// </summary>
        public void SaveMultiAntStatisticToFile(ReceiverSpectrum rs, string folderPath)
        {
            ConvertUtils.JsonSerializeToFile(rs.AntSpectra.SelectMany(s => s).Select(bs => new BandStatistic
            {
                Band = bs.Band,
                Statistic = bs.Statistic,
                Summary = bs.Summary
            }), Path.Combine(folderPath, "multi_stat.json"));
        }

        /// <summary>
        /// Returns the same object that was written, so the caller plots it without reading
        /// info.json back.
        /// </summary>
        public ReceiverSpectrumBands SaveInfoToFile(ReceiverSpectrum rs, string folderPath)
        {
            var rsBands = ReceiverSpectrumBands.Create(rs);
            ConvertUtils.JsonSerializeToFile(rsBands, Path.Combine(folderPath, "info.json"));
            return rsBands;
        }

        public ReceiverSpectrumBands[] SaveMultiInfoToFile(ReceiverSpectrum rs, string folderPath)
        {
            var rsBands = ReceiverSpectrumBands.CreateMultiAnt(rs);
            ConvertUtils.JsonSerializeToFile(rsBands, Path.Combine(folderPath, "multi_info.json"));
            return rsBands;
        }

        public IReceiverSpectrumInfo SaveReceiverInfoToFile(IReceiverSpectrumInfo rs, string folderPath)
        {
            ConvertUtils.JsonSerializeToFile(rs, Path.Combine(folderPath, "receiver.json"));
            return rs;
        }

        public virtual SpectrumData GetSpectrumBandToSave(string band)
        {
            return null;
        }

        /// <summary>
        /// Dropping RecInfo empties PdfHeader until the next load sets it again.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            RecInfo = null;
        }
    }
}
