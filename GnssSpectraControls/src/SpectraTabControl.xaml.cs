/*
 * Shows a list of bands plus an optional summary entry, and displays the selected entry either in
 * one shared SpectrumC1ChartControl or in a SummaryControl. Both Init overloads rebuild ListSource
 * from items made by InitPlotList, backed by in-memory SpectrumData or by per-band JSON files.
 * Selecting an entry raises PlotList_SelectionChanged, which takes the chart back from the
 * previous item and loads the new one into it. Most public methods forward display options to the
 * chart once it exists, moving to the dispatcher thread where needed. SavePlotsAsync selects each
 * band in turn so the chart renders it, then writes the images and the statistics grid into a
 * landscape PDF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using C1.WPF.C1Chart;

using C1.WPF.Pdf;

using GnssSpectraData;

using SpectraInterfaces;

using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// Interaction logic for SpectraTabControl.xaml
    /// </summary>
    public partial class SpectraTabControl : UserControl, ISpectrumBandsControl, ISpectrumPlotControl, ISpectrumPlotControlBase, IFilter
    {
        /// <summary>
        /// Averaging count given to the chart constructor; it only matters when CreateChart builds
        /// the chart for the first time.
        /// </summary>
        private int _nAver;

        /// <summary>
        /// New-spectrum mode flag: when set, harmonics, AGC toggling and the summary entry are
        /// suppressed and FixYAxis is honoured. The chart only receives it when the chart is first
        /// constructed.
        /// </summary>
        private bool _newSpec;

        /// <summary>
        /// Applied to the chart by every CreateChart call, not only the first one.
        /// </summary>
        private bool _showAgc;

        /// <summary>
        /// Kept so a SummaryControl created later still hides its calibration buttons when it
        /// loads.
        /// </summary>
        private bool _hideCalib;

        /// <summary>
        /// When set, InitPlotList leaves out the summary entry. It is set by HideStatistics or by
        /// CreateChart in new-spectrum mode, and nothing here clears it.
        /// </summary>
        private bool _hideStat;

        /// <summary>
        /// Title recorded by LastSelected; cleared once that band is selected again and its scales
        /// are restored.
        /// </summary>
        private string _lastSelected;

        /// <summary>
        /// Stays null until the summary entry is first selected or its control raises Loaded.
        /// </summary>
        private SummaryControl _summControl;
        /// <summary>
        /// The single chart reused by every band item; an item holds it while its Control refers to
        /// this instance.
        /// </summary>
        private SpectrumC1ChartControl _chart;

        /// <summary>
        /// Axis values captured from the chart by LastSelected and passed back to
        /// SetXScale/SetYScale in the same order.
        /// </summary>
        private (double, double) _xScale;
        private (double, double) _yScale;

        /// <summary>
        /// Filled by both Init overloads and emptied by Clear; each Init clears it before adding,
        /// so items never pile up across calls.
        /// </summary>
        public SmartCollection<PlotListItem> ListSource { get; set; } =
            new SmartCollection<PlotListItem>();

        /// <summary>
        /// Only stores the flags; the chart itself is not built until CreateChart runs.
        /// </summary>
        public SpectraTabControl(bool showAgc = true, bool newSpec = false)
        {
            InitializeComponent();

            _newSpec = newSpec;
            _showAgc = showAgc;
        }

        /// <summary>
        /// Changes the flags without rebuilding the chart; they reach it through the next
        /// CreateChart call (ShowAGC, ShowHarm, HideSummary), not through its constructor.
        /// </summary>
        public void ReInit(bool showAgc = true, bool newSpec = false)
        {
            _newSpec = newSpec;
            _showAgc = showAgc;
        }

        /// <summary>
        /// Reuses an existing chart but clears its plotter and data every time, so each call resets
        /// what is displayed. In new-spectrum mode it sets _hideStat before any list is built, so
        /// InitPlotList omits the summary entry.
        /// </summary>
        public void CreateChart()
        {
            if (_chart == null)
            {
                _chart = new SpectrumC1ChartControl(_newSpec, _nAver);
            }
            _chart.ClearPlotter();
            _chart.ClearData();

            _chart.ShowAGC(_showAgc);
            _chart.ShowHarm(!_newSpec);

            if (_newSpec)
            {
                _hideStat = true;

                HideSummary();
            }
        }

      

        /// <summary>
        /// In-memory variant: the folder is empty, so DataPath is just the band file name, and each
        /// item is linked to the first SpectrumData whose Band matches its title. SelectionChanged
        /// falls back to that linked data when no file exists at DataPath. A null list from
        /// InitPlotList becomes empty, so the list is simply cleared.
        /// </summary>
        public void Init(SpectrumData[] spectrumData, int nAver)
        {
            _nAver = nAver;
            CreateChart();

            string[] bands = spectrumData.Select(sp => sp.Band).ToArray();
            string[] notEmptyBands = spectrumData.Where(sp => sp.IsNotEmpty).Select(sp => sp.Band).ToArray();
            string[] notAvailableBands = spectrumData.Where(sp => sp.NotAvailable).Select(sp => sp.Band).ToArray();
            string[] ajmBands = spectrumData.Where(sp => sp.Ajm).Select(sp => sp.Band).ToArray();
            IEnumerable<PlotListItem> plotListItems = InitPlotList(bands, notEmptyBands, notAvailableBands, ajmBands, "") ?? Enumerable.Empty<PlotListItem>();
            ListSource.Clear();
            foreach (PlotListItem pl in plotListItems)
            {
                pl.SpectrumData = spectrumData.FirstOrDefault(sp => sp.Band == pl.Title);
            }

            ListSource.AddRange(plotListItems);

            PlotList.DataContext = _chart;            
        }

        /// <summary>
        /// File-backed variant: the selection and scales are captured before ListSource.Clear drops
        /// the selection. The reselect task is not awaited, so it runs later on the dispatcher at
        /// Background priority, after this method returns.
        /// </summary>
        public void Init(string[] bands, string[] notEmptyBands, string[] notAvailableBands, string[] ajmBands, string folderPath)
        {
            LastSelected();

            CreateChart();

            ListSource.Clear();

            IEnumerable<PlotListItem> plotListItems = InitPlotList(bands, notEmptyBands, notAvailableBands, ajmBands, folderPath);
            ListSource.AddRange(plotListItems);

            SetLastSelected();
        }

        /// <summary>
        /// Scales are read only when the selected item currently holds the chart. With nothing
        /// selected, the earlier title and scales are kept, so they survive a Clear and a later
        /// Init.
        /// </summary>
        private void LastSelected()
        {
            if (PlotList.SelectedItem is PlotListItem item)
            {
                _lastSelected = item.Title;

                if (item.Control is SpectrumC1ChartControl chart)
                {
                     _xScale = chart.GetXScale();
                    _yScale = chart.GetYScale();
                }
            }
        }

        /// <summary>
        /// Does nothing when no title was recorded or the title was already consumed by
        /// SelectionChanged.
        /// </summary>
        private async Task SetLastSelected()
        {
            if (!string.IsNullOrEmpty(_lastSelected))
            {
                await SelectItemAsync(_lastSelected);
            }
        }

        /// <summary>
        /// Relies on SelectionChanged having already set the new item's Control to the chart before
        /// calling this.
        /// </summary>
        private void SetLastScale()
        {
            if (PlotList.SelectedItem is PlotListItem item)
            {
                if (item.Control is SpectrumC1ChartControl chart)
                {
                    chart.SetXScale(_xScale.Item1, _xScale.Item2);
                    chart.SetYScale(_yScale.Item1, _yScale.Item2);
                }
            }
        }

        /// <summary>
        /// Keeps the current selection if it has data; otherwise selects the first non-empty item
        /// in list order. If no item has data, the selection is left as it is.
        /// </summary>
        private void SelectNotEmpty()
        {
            if (PlotList.SelectedItem is PlotListItem item)
            {
                if (item.IsNotEmpty)
                {
                    return;
                }
            }

            foreach (var o in PlotList.Items)
            {
                if (o is PlotListItem item2 && item2.IsNotEmpty)
                {
                    PlotList.SelectedItem = item2;
                    return;
                }
            }
        }

        /// <summary>
        /// Same as the in-memory Init, including clearing the chart and rebuilding the list.
        /// </summary>
        public void InitDyn(SpectrumData[] spectrumData, int nAver)
        {
            Init(spectrumData, nAver);
        }

        /// <summary>
        /// Returns null for a null or empty band list, so callers must handle null. Each band
        /// becomes an item whose DataPath is bandPath plus band.json; for example, bandPath "run1"
        /// and band "3" give "run1\3.json". Null flag arrays count as no match, and IsAjm is forced
        /// false in new-spectrum mode. The summary entry, unless hidden, is appended last and
        /// points at stat.json in the same folder.
        /// </summary>
        public IEnumerable<PlotListItem> InitPlotList(string[] bands, string[] notEmptyBands, string[] notAvailableBands, string[] ajmBands, string bandPath = "")
        {
            if (bands == null || bands.Length == 0)
            {
                return null;
            }

            List<PlotListItem> plotListItems = bands.Select(b =>
                new PlotListItem
                {
                    Title = b,
                    DataPath = Path.Combine(bandPath, b + ".json"),
                    DataFolder = bandPath,
                    IsNew = _newSpec,
                    IsNotEmpty = notEmptyBands != null && notEmptyBands.Contains(b),
                    NotAvailable = notAvailableBands != null && notAvailableBands.Contains(b),                    
                    IsAjm = !_newSpec && ajmBands != null && ajmBands.Contains(b),
                }).ToList();

            if (!_hideStat)
            {
                plotListItems.Add(new PlotListItem
                {
                    Title = PlotListItem.Summary,
                    DataPath = Path.Combine(bandPath, "stat.json"),
                });
            }

            return plotListItems;
        }


        /// <summary>
        /// Ignored in new-spectrum mode and before CreateChart has built the chart.
        /// </summary>
        public void AddHarmonic(DoubleOption harmonic)
        {
            if (_newSpec)
            {
                return;
            }

            if (_chart == null)
                return;

            _chart.AddHarmonic(harmonic);
        }

        /// <summary>
        /// Runs directly when already on the UI thread; otherwise Dispatcher.Invoke blocks the
        /// caller until the chart has been updated.
        /// </summary>
        public void SetMax()
        {
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                SetMaxSync();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    SetMaxSync();
                });
            }
        }

        public void SetMaxSync()
        {
            if (_chart != null)
            {
                _chart.SetMax();
            }
        }

        /// <summary>
        /// The band argument is ignored; the whole chart is affected.
        /// </summary>
        public void SetMax(string band)
        {
            SetMax();
        }

        /// <summary>
        /// The null check comes first, so null throws even in new-spectrum mode. The harmonics are
        /// applied only when this is called on the dispatcher thread; calls from other threads
        /// change nothing.
        /// </summary>
        public void InitHarmonics(DoubleOption[] harmonics)
        {
            if (harmonics == null)
            {
                throw new ArgumentNullException(nameof(harmonics));
            }

            if (_newSpec)
            {
                return;
            }

            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                InitHarmonicsSync(harmonics);
            }
        }

        public void SetNAver(int nAver)
        {
            if (_chart != null)
            {
                _chart.SetNAver(nAver);
            }
        }

        public void InitHarmonicsSync(DoubleOption[] harmonics)
        {
            if (_chart == null)
                return;

            _chart.InitHarmonics(harmonics);
        }

        /// <summary>
        /// Needs _summControl, which exists only once the summary entry has been shown.
        /// </summary>
        public void ShowCalibTip()
        {
            _summControl.ShowCalibTip();
        }

        /// <summary>
        /// Ignored in new-spectrum mode, although CreateChart still applies _showAgc in that mode.
        /// </summary>
        public void ShowAgc(bool visibility)
        {
            if (_newSpec)
            {
                return;
            }

            if (_chart == null)
                return;

            _chart.ShowAGC(visibility);
        }

        /// <summary>
        /// This and the following toggles do nothing until CreateChart has built the chart.
        /// </summary>
        public void ShowFilt(bool visibility)
        {
            if (_chart == null)
                return;

            _chart.ShowFilt(visibility);
        }

        public void ShowAjm(bool visibility)
        {
            if (_chart == null)
                return;

            _chart.ShowAjm(visibility);
        }

        public void ShowHarm(bool visibility)
        {            
            if (_chart == null)
            {                
                return;
            }

            _chart.ShowHarm(visibility);
        }

        public void ShowMid(bool visibility)
        {
            if (_chart == null)
                return;

            _chart.ShowMid(visibility);
        }

      
        /// <summary>
        /// Disabling the control also disables its child elements through WPF's inherited
        /// IsEnabled; FastRenderPlotFinish re-enables it.
        /// </summary>
        public void FastRenderPlotStart()
        {
            IsEnabled = false;
        }

        

        public void FastRenderPlotFinish()
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Records the selection and scales before emptying the list, so a later file-backed Init
        /// can reselect the same band. Any exception raised while clearing is discarded.
        /// </summary>
        public void Clear()
        {
            try
            {
                if (_chart != null)
                {
                    LastSelected();
                    _chart.ClearPlotter();
                    _chart.ClearData();
                }

                ListSource.Clear();
            }
            catch (Exception)
            {
            }
        }

        public void ApplyFilter(SpectrumMode mode, int resolution)
        {
            if (_chart != null)
            {
                _chart.ApplyFilter(mode, resolution);
            }
        }

        public void ClearFilters()
        {
            if (_chart != null)
            {
                _chart.ClearFilters();
            }
        }

        public void SavePlots(string path, string header)
        {
        }

        /// <summary>
        /// Overwrites an existing file and creates the target folder if needed. Page one holds only
        /// the header as a title. Each band that has data and is available gets its own page with
        /// the chart image, followed by a statistics page. The selection current at the start is
        /// queued for restoring at the end.
        /// </summary>
        public async Task SavePlotsAsync(string path, string header)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            string folder = Path.GetDirectoryName(path);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            C1PdfDocument pdf = new C1PdfDocument
            {
                Landscape = true,
            };

            Rect prct = pdf.PageRectangle;
            // Shrinks the drawing area by 36 points on the left and right and 72 on the top and
            // bottom, so a page W by H points gives a W-72 by H-144 area for images.
            prct.Inflate(-36, -72);

            AddTitle(pdf, 0, header);

            pdf.NewPage();

            PlotListItem selectedItem = null;

            // Read on the UI thread so the selection can be restored once all bands have been
            // exported.
            await Dispatcher.BeginInvoke(
                  (Action)(() =>
                  {
                      if (PlotList.SelectedItem != null)
                      {
                          selectedItem= PlotList.SelectedItem as PlotListItem;
                      }
                  }),
                  System.Windows.Threading.DispatcherPriority.Background);

            // Stays true until a band page is written; it decides whether later bands need a
            // NewPage call and whether the statistics page is added at all.
            bool first = true;
            foreach (var item in PlotList.Items)
            {
                if (item is PlotListItem pl && pl.IsNotEmpty)
                {
                    if (pl.NotAvailable)
                    {
                        continue;
                    }

                    // Awaited at Background priority, so SelectionChanged has loaded this band
                    // into the shared chart before the image is exported. It also sets
                    // PlotList.Tag to "save".
                    await SelectItemAsync(pl, "save");
                    if (!first)
                    {
                        pdf.NewPage();
                    }
                    // The header comes from the chart's Band, which turns a numeric band code into
                    // its description.
                    AddHeader(pdf, pdf.CurrentPage, BandToLocalString(_chart.Band));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BitmapImage bi = new BitmapImage();

                        await Dispatcher.BeginInvoke(
                              (Action)(() =>
                              {
                                  try
                                  {
                                      // Renders the chart as a PNG at 144 dpi into the stream on
                                      // the UI thread; export errors are discarded.
                                      C1.WPF.C1Chart.Extended.Export.SaveImage(_chart.chart, ms, C1.WPF.C1Chart.Extended.ImageFormat.Png, 144, 144);
                                  }
                                  catch (Exception)
                                  {
                                  }
                              }),
                              System.Windows.Threading.DispatcherPriority.Background);

                        // The stream is read after the dispatcher work has completed. Its position
                        // is rewound to the start before decoding.
                        ms.Position = 0;
                        bi.BeginInit();
                        bi.StreamSource = ms;
                        bi.EndInit();

                        // The decoded image is wrapped for DrawImage and stretched to fill the
                        // page area.
                        WriteableBitmap wb = new WriteableBitmap(bi);

                        pdf.DrawImage(wb, prct, ContentAlignment.MiddleCenter, Stretch.Fill);
                    }

                    first = false;
                }
            }

            // Added only when at least one band page was written and a summary control already
            // exists.
            if (!first && _summControl != null)
            {
                // Selecting the summary entry builds and loads its control on the first selection;
                // later selections reuse item.Control.
                await SelectItemByTitleAsync(PlotListItem.Summary);
                pdf.NewPage();
                AddHeader(pdf, pdf.CurrentPage, "Statistics");

                await Dispatcher.BeginInvoke(
                      (Action)(() =>
                      {
                          // The grid is a visual element, so it is drawn on the UI thread at its
                          // natural size, aligned to the top centre.
                          pdf.DrawElement(_summControl.fxGrid, prct, ContentAlignment.TopCenter, Stretch.None);
                      }),
                      System.Windows.Threading.DispatcherPriority.Background);
            }

            // Footers are drawn last so the total page count is known.
            AddFooters(pdf);

            pdf.SaveAllImagesAsJpeg = true;
            pdf.ImageQuality = ImageQuality.High;

            pdf.Save(path);
            pdf.Clear();

            // restore selectedItem
            SelectItemAsync(selectedItem, null);
        }        

        /// <summary>
        /// A numeric string is mapped to the Bands member with that value and shown as its
        /// description; any other string, or null, is returned unchanged. For example, "L1" comes
        /// back as "L1".
        /// </summary>
        public static string BandToLocalString(string bnd)
        {
            if (bnd != null && int.TryParse(bnd, out int val))
            {
                return ((Bands)Enum.ToObject(typeof(Bands), val)).GetDescription();
            }

            return bnd;
        }

        /// <summary>
        /// Background priority ranks below WPF rendering and layout, so awaiting this lets pending
        /// layout and rendering finish first. A null item keeps the current selection. The default
        /// "" tag leaves Tag alone, while a null tag is still assigned, because null differs from
        /// "".
        /// </summary>
        public async Task SelectItemAsync(PlotListItem item, string tag = "")
        {
            await Dispatcher.BeginInvoke(
                  (Action)(() =>
                  {
                      if (item != null)
                      {
                          PlotList.SelectedItem = item;
                      }

                      if (tag != "")
                      {
                          PlotList.Tag = tag;
                      }
                  }),
                  System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Selects the first item with the given title, skipping it if it is already selected so
        /// SelectionChanged does not fire again for it.
        /// </summary>
        public async Task SelectItemByTitleAsync(string title, string tag = "")
        {
            await Dispatcher.BeginInvoke(
                  (Action)(() =>
                  {
                      foreach (var o in PlotList.Items)
                      {
                          if (o is PlotListItem item && item.Title == title && PlotList.SelectedItem != o)
                          {
                              PlotList.SelectedItem = item;
                              break;
                          }
                      }

                      if (tag != "")
                      {
                          PlotList.Tag = tag;
                      }
                  }),
                  System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Behaves like SelectItemByTitleAsync except that a null or empty title selects nothing.
        /// </summary>
        public async Task SelectItemAsync(string item, string tag = "")
        {
            await Dispatcher.BeginInvoke(
                  (Action)(() =>
                  {
                      if (!string.IsNullOrEmpty(item))
                      {
                          foreach (var o in PlotList.Items)
                          {
                              if (o is PlotListItem it && it.Title == item && PlotList.SelectedItem != o)
                              {
                                  PlotList.SelectedItem = it;
                                  break;
                              }
                          }
                      }

                      if (tag != "")
                      {
                          PlotList.Tag = tag;
                      }
                  }),
                  System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Moves to each page in turn and writes "Page i of n" half an inch above the bottom edge;
        /// for example, the second of five pages reads "Page 2 of 5".
        /// </summary>
        private static void AddFooters(C1PdfDocument pdf)
        {
            Font fnt = new Font("Helvetica", 7, PdfFontStyle.Bold);
            StringFormat sf = new StringFormat { Alignment = System.Windows.HorizontalAlignment.Center };

            for (int i = 0; i < pdf.Pages.Count; i++)
            {
                pdf.CurrentPage = i;
                Rect r = pdf.PageRectangle;

                r.Y = r.Bottom;
                r.Y -= 36; // 1/2 inch

                string text = string.Format("Page {0} of {1}", i + 1, pdf.Pages.Count);
                pdf.DrawString(text, fnt, Colors.Gray, r, sf);
            }
        }

        /// <summary>
        /// Draws centred text 42 points below the top of the page rectangle on the given page.
        /// </summary>
        private static void AddHeader(C1PdfDocument pdf, int currentPage, string text)
        {
            Font fnt = new Font("Helvetica", 12, PdfFontStyle.Bold);
            StringFormat sf = new StringFormat { Alignment = System.Windows.HorizontalAlignment.Center };

            pdf.CurrentPage = currentPage;
            Rect r = pdf.PageRectangle;

            r.Y = r.Top;
            r.Y += 42;

            pdf.DrawString(text, fnt, Colors.MidnightBlue, r, sf);
        }

        /// <summary>
        /// Centres the text horizontally and vertically within the whole page rectangle.
        /// </summary>
        private static void AddTitle(C1PdfDocument pdf, int currentPage, string text)
        {
            Font fnt = new Font("Helvetica", 12, PdfFontStyle.Bold);

            StringFormat sf = new StringFormat
            {
                Alignment = System.Windows.HorizontalAlignment.Center, 
                LineAlignment = System.Windows.VerticalAlignment.Center, 
                LineSpacing = -2
            };

            pdf.CurrentPage = currentPage;
            Rect r = pdf.PageRectangle;

            pdf.DrawString(text, fnt, Colors.DarkGreen, r, sf);
        }

        /// <summary>
        /// Applies a HideCalibButtons request made before this summary control existed.
        /// </summary>
        private void SummaryControl_Loaded(object sender, RoutedEventArgs e)
        {
            _summControl = sender as SummaryControl;
            if (_hideCalib)
            {
                _summControl.HideCalibButtons();
            }
        }

        /// <summary>
        /// The flag covers summary controls that are created later; an existing one is updated at
        /// once.
        /// </summary>
        public void HideCalibButtons()
        {
            _hideCalib = true;

            if (_summControl != null)
            {
                _summControl.HideCalibButtons();
            }
        }

        /// <summary>
        /// Affects only lists built by InitPlotList after this call.
        /// </summary>
        public void HideStatistics()
        {
            _hideStat = true;
        }

        public void HideSummary()
        {
            if (_chart != null)
            {
                _chart.HideSummary();
            }
        }

        /// <summary>
        /// Clearing first means reselecting the current item still raises SelectionChanged twice,
        /// which releases and then reloads the chart.
        /// </summary>
        public void SelectBand(PlotListItem band)
        {
            PlotList.SelectedItem = null;            
            PlotList.SelectedItem = band;
        }

        /// <summary>
        /// The selection is cleared even when no item has the given title.
        /// </summary>
        public void SelectBand(string band)
        {
            PlotList.SelectedItem = null;
            foreach (object o in PlotList.Items)
            {
                if (o is PlotListItem p && p.Title == band)
                {
                    PlotList.SelectedItem = p;
                    return;
                }
            }
        }


        /// <summary>
        /// Sets the Tag directly, so it must run on the UI thread, as WPF requires for dependency
        /// properties.
        /// </summary>
        public void UpdateBand(string band)
        {
            PlotList.Tag = band;
        }

        public async Task UpdateBandAsync(string band)
        {
            await Dispatcher.BeginInvoke(
                  (Action)(() =>
                  {
                      PlotList.Tag = band;
                  }),
                  System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the update is made; only the first item with
        /// that title is changed.
        /// </summary>
        public void SetNotAvailable(string band)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (object o in PlotList.Items)
                {
                    if (o is PlotListItem p && p.Title == band)
                    {
                        p.NotAvailable = true;
                        return;
                    }
                }
            });            
        }

        /// <summary>
        /// Same lookup as SetNotAvailable: blocks the caller and updates only the first match.
        /// </summary>
        public void SetNotEmpty(string band, bool notEmpty)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (object o in PlotList.Items)
                {
                    if (o is PlotListItem p && p.Title == band)
                    {
                        p.IsNotEmpty = notEmpty;
                        return;
                    }
                }
            });                        
        }

        /// <summary>
        /// Points the item at a new folder, for example "run2" and band "3" give "run2\3.json", and
        /// drops its cached data so the next selection reads the new file.
        /// </summary>
        public void SetPath(string band, string path)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (object o in PlotList.Items)
                {
                    if (o is PlotListItem p && p.Title == band)
                    {
                        p.DataFolder = path;
                        p.DataPath = System.IO.Path.Combine(path, band + ".json");
                        p.SpectrumData?.Clear();
                        p.SpectrumData = null;
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Applies only in new-spectrum mode, the opposite of the harmonic and AGC methods.
        /// </summary>
        public void FixYAxis(bool fix, int min, int max)
        {
            if (!_newSpec)
            {
                return;
            }

            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                FixYAxisSync(fix, min, max);
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    FixYAxisSync(fix, min, max);
                });
            }
        }

        public void FixYAxisSync(bool fix, int min, int max)
        {
            if (_chart != null)
            {
                _chart.FixYAxis(fix, min, max);
            }            
        }

        /// <summary>
        /// Handles only the first removed and the first added item. A band item is loaded into the
        /// shared chart on every selection, and a summary item gets its control once.
        /// </summary>
        private void PlotList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                PlotListItem item = e.RemovedItems[0] as PlotListItem;
                if (item != null && _chart != null)
                {
                    // Only the tab currently holding the shared chart releases it. This clears
                    // that band's data when a file backs it, so its memory is freed, and the next
                    // band starts from an empty plotter; Control is nulled so the item no longer
                    // claims the chart.
                    if (item.Control == _chart)
                    {
                        // Items without a backing file keep their SpectrumData, because that is
                        // their only copy.
                        if (!string.IsNullOrEmpty(item.DataPath) && File.Exists(item.DataPath))
                        {
                            item.SpectrumData?.Clear();
                        }
                        _chart.ClearPlotter();
                        _chart.ClearData();
                        item.Control = null;
                    }
                }
            }

            if (e.AddedItems.Count > 0)
            {
                PlotListItem item = e.AddedItems[0] as PlotListItem;
                if (item == null)
                {
                    return;
                }

                if (item.Title == PlotListItem.Summary)
                {
                    if (item.Control == null)
                    {
                        _summControl = new SummaryControl();
                        _summControl.Loaded += SummaryControl_Loaded;
                        item.Control = _summControl;
                        _summControl.LoadData(item.DataPath);
                    }
                }
                else
                {
                    // When the file exists it is deserialized again on every selection and passed
                    // with true; otherwise the item's cached data is passed with false.
                    _chart.Init(item.DataPath, item.IsNew, item.DataFolder);
                    if (!string.IsNullOrEmpty(item.DataPath) && File.Exists(item.DataPath))
                    {
                        SpectrumData spectrum = ConvertUtils.JsonDeserializeFromFile(typeof(SpectrumData), item.DataPath) as SpectrumData;
                        _chart.SetSpectrumData(spectrum, true);                        
                        item.SpectrumData = spectrum;
                    }
                    else if (item.SpectrumData != null)
                    {
                        _chart.SetSpectrumData(item.SpectrumData, false);
                    }

                    item.Control = _chart;

                    // Scales are restored only for the band recorded by LastSelected, and only
                    // once, because the title is cleared afterwards.
                    if (!string.IsNullOrEmpty(_lastSelected))
                    {
                        if (item.Title == _lastSelected)
                        {
                            SetLastScale();

                            _lastSelected = string.Empty;
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// When the control becomes visible and the selected item holds no view, it reselects
        /// _lastSelected; this only changes anything when that title names a different item,
        /// because the title lookup skips the already-selected one.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            if (PlotList.SelectedItem is PlotListItem item)
            {             
                if (item.Control == null)
                {
                    SelectItemAsync(_lastSelected);
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {  
        }
    }
}
