/*
 * Shows one GNSS spectrum in a C1 WPF chart whose X values are sample indices, with dependent
 * frequency, harmonic, band-centre and time axes that map an index to a readable value. A caller
 * passes a SpectrumData to SetSpectrumData, which on the UI thread sets up the axes for the new or
 * old format and binds the plot series. When asked, it then post-processes: it sizes the axes,
 * labels strong peaks and draws harmonics. Other calls and checkboxes overlay other bands loaded
 * from JSON files, apply averaging filters, toggle series, zoom, keep zoom across reloads and save
 * the chart as a PNG.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.WPF.C1Chart;
using GnssSpectraControls.Converters;
using GnssSpectraData;
using SpectraInterfaces;
using Utilities;

namespace GnssSpectraControls
{
    public partial class SpectrumC1ChartControl
    {
        /// <summary>
        /// Spectrum being shown. Most members read through it without a null check, so they need
        /// SetSpectrumData to have run first; ClearData sets it back to null.
        /// </summary>
        private SpectrumData _spectrumData;

        /// <summary>
        /// LastNum is the last sample index, so the count is one more than it: LastNum 2999 gives
        /// 3000 points.
        /// </summary>
        public int PointsCount => _spectrumData.LastNum + 1;
        public int SpecPoints => _spectrumData.SpectrumPoints.Count;
        public double MinFreq => _spectrumData.MinFreq;
        public double MinFreqRaw => _spectrumData.MinFreqRaw;
        public double FreqStep => _spectrumData.FreqStep;
        public double FreqStepRaw => _spectrumData.FreqStepRaw;
        public SpectrumData SpectrumData => _spectrumData;
        public double LastFreq => _spectrumData.LastFreqRaw;
        public double NAver => _nAver;
        public string Band => _spectrumData.Band;
        public bool IsWideBand => _spectrumData.IsWideBand;
        public bool IsNotEmpty => _spectrumData.IsNotEmpty;
        public string BandStr { get; set; }
        public object PlotRect => chart.View.PlotRect;
        private bool _postProc;
        /// <summary>
        /// Upper bound of the fixed Y range, in displayed units. FixYAxis scales it to raw chart
        /// units.
        /// </summary>
        private int _max = -50;
        private bool _cursor;
        /// <summary>
        /// Symbol series that carries the labels for clustered peaks above 500. It is null when no
        /// peaks were found or after ClearLargeValues.
        /// </summary>
        private XYDataSeries _dsLarge;
        private ChartPanelObject _vmarker;
        private ChartPanelObject _hmarker;
        /// <summary>
        /// Set once FloatScale has fitted the Y maximum to the peaks. It blocks repeat calls until
        /// the fit-to-view button clears it.
        /// </summary>
        private bool _floatScale;
        /// <summary>
        /// Multiples of the checked harmonic base frequencies shown on harmAxis. AddHarmonic
        /// expects InitHarmonics to have created it.
        /// </summary>
        private List<Harmonic> _harmSource;
        private bool _agcVisibility;
        private bool _harmVisibility;
        private bool _midVisibility;
        private int _nAver;
        private bool _ajmVisibility;
        private bool _filtVisibility;
        /// <summary>
        /// When true, FixYAxis pins the Y axis to _min/_max rather than letting it scale itself.
        /// </summary>
        private bool _fix;
        private int _min;
        private string _bandFolder;
        private string _bandPath;
        /// <summary>
        /// Selects between the two data formats: the "new" one uses a /100 amplitude scale with no
        /// time axis, the "old" one a /10 amplitude scale with AGC and time axes.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// Zoom and offset waiting to be applied. SetXScale/SetYScale store them when the control
        /// is not loaded yet, and UserControl_Loaded applies them and resets them to zero.
        /// </summary>
        private double _xScale;
        private double _xVal;
        private double _yScale;
        private double _yVal;
        /// <summary>
        /// Maps the band being shown to the overlay bands checked for it. CheckBox_Loaded uses it
        /// to restore checkbox states when that band is shown again. _innerChBsB does the same for
        /// the B overlays.
        /// </summary>
        private Dictionary<string, List<string>> _innerChBs;
        private Dictionary<string, List<string>> _innerChBsB;
        /// <summary>
        /// Only the checked harmonic options. InitHarmonics() expands them into _harmSource.
        /// </summary>
        private DoubleOption[] _initHarm;
        /// <summary>
        /// Label texts for midAxis, keyed by the frequency at which each label is placed. The key
        /// is a frequency, so the label only lands in the right place because midAxis converts
        /// sample indices to frequencies.
        /// </summary>
        private readonly Dictionary<double, string> _midSource = new Dictionary<double, string>
        {
            {1575.42, "Gps1 | GalE1 | SBASL1" + Environment.NewLine + "BeiB1C | QZSSL1" + Environment.NewLine + "1575.42" },
            {1227.6, "Gps2 | QZSSL2" + Environment.NewLine + "1227.6f" },
            {1176.45, "Gps5 | GalE5A | BeiB2A" + Environment.NewLine + "SBASL5 | QZSSL5S | IRNSSL5" + Environment.NewLine + "1176.45" },
            {1602, "Gln1" + Environment.NewLine + "1602.0" },
            {1246, "Gln2" + Environment.NewLine + "1246.0" },
            {1278.75, "GalE6 | QZSS LEX" + Environment.NewLine + "1278.75" },
            {1561.098, "BeiB1" + Environment.NewLine + "1561.098" },
            {1207.14, "GalE5B | BeiB2" + Environment.NewLine + "1207.14" },
            {1268.52, "BeiB3" + Environment.NewLine + "1268.52" },
            {1191.795, "GalE5" + Environment.NewLine + "1191.795" },
            {1202.025, "Gln3" + Environment.NewLine + "1202.025" },
            {2492.028, "Ind1" + Environment.NewLine + "2492.028" },
            {1545.825, "Lb1" + Environment.NewLine + "1545.825" },
            {1545.865, "Lb2" + Environment.NewLine + "1545.865" },
            {1545.855, "Lb3" + Environment.NewLine + "1545.855" },
            {1545.905, "Lb4" + Environment.NewLine + "1545.905" },
            {1545.845, "lbwb" + Environment.NewLine + "1545.845" },
        };

        /// <summary>
        /// Tags of the inner bands that came with the spectrum. ClearInnerBand walks this list to
        /// remove their overlay series.
        /// </summary>
        public SmartCollection<string> InnerBands { get; } = new SmartCollection<string>();

        /// <summary>
        /// Both chart axes stay hidden until data arrives. The named dependent axes carry the
        /// visible scales.
        /// </summary>
        public SpectrumC1ChartControl(bool newSpec = false, int nAver = SpectrumInitParams.MinNAver)
        {
            InitializeComponent();
            _isNew = newSpec;
            _nAver = nAver;
            chart.View.AxisY.Visible = false;
            chart.View.AxisX.Visible = false;
        }

        internal void SetSpectrumData(SpectrumData spectrumData, bool postProc)
        {
            _spectrumData = spectrumData;
            _postProc = postProc;
            // Invoke runs synchronously on the UI thread, so the chart is fully set up when this
            // method returns, even when it is called from a worker thread.
            Dispatcher.Invoke(() =>
            {
                InitSpectrumData();
                // Post-processing runs at most once per call, because the flag is cleared after
                // it.
                if (!_postProc) return;
                PostProcess();
                SetHarmVisibility();
                _postProc = false;
            });
        }

        /// <summary>
        /// Setup order: axis ranges and markers, then DataContext, then the frequency and
        /// band-centre axes, then the series sources. New-format data also gets the Y axis fixed
        /// and, unless the range is pinned, a reset to full view.
        /// </summary>
        internal void InitSpectrumData()
        {
            if (_spectrumData == null) return;

            LoadSpectra();
            DataContext = _spectrumData;
            Init(_spectrumData, _nAver);
            InitItemsSource();

            if (!_isNew) return;
            FixYAxis();
            if (_fix) return;
            FitToView();
        }

        /// <summary>
        /// Only sets the format flag. The axes change on the next LoadSpectra or InitSpectrumData.
        /// </summary>
        internal void SetSpecNew(bool newSpec)
        {
            _isNew = newSpec;
        }

        public void Init(string bandPath, bool isNew, string bandFolder)
        {
            // The band folder is where LoadInnerBand looks for the <band>.json overlay files. The
            // mode panel is shown only for new-format data.
            _bandFolder = bandFolder;
            _bandPath = bandPath;
            _isNew = isNew;
            modePanel.Visibility = _isNew ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The cursor markers are added only once per control, guarded by _cursor, so repeated
        /// loads do not stack extra marker layers.
        /// </summary>
        public void LoadSpectra()
        {
            if (_isNew)
                InitAxesNew();
            else
                InitAxesOld();
            SetAgcVisibility();
            if (_cursor) return;
            AddCoursorMarkers();
            _cursor = true;
        }

        internal void SetNAver(int nAver)
        {
            _nAver = nAver;
        }

        /// <summary>
        /// Sets the averaging count used by the time axis, then builds the frequency and
        /// band-centre axes in one batched update.
        /// </summary>
        public void Init(SpectrumData spectrumData, int nAver)
        {
            _nAver = nAver;
            BeginUpdate();
            InitFreqAxis(spectrumData);
            InitMidAxis(spectrumData);
            EndUpdate();
        }

        public void InitFreqAxis(SpectrumData spectrumData)
        {
            // The chart's X values are sample indices. This converter shows each index as MinFreq
            // + index * FreqStep. Example: MinFreq 1560 and step 0.01 show index 1000 as 1570.
            freqAxis.IsDependent = true;
            freqAxis.DependentAxisConverter = val => spectrumData.MinFreq + val * spectrumData.FreqStep;
            // A negative step means frequency falls as the index rises, so the axis is drawn
            // reversed.
            freqAxis.Reversed = spectrumData.FreqStep < 0;
            // The MinFreq terms cancel, so delta is the signed span FreqStep * LastNum.
            double delta = spectrumData.MinFreq + spectrumData.FreqStep * spectrumData.LastNum - spectrumData.MinFreq;
            // For spans under 2 the major tick is a tenth of the span, rounded to 4 places: a span
            // of 1.5 gives 0.15 major and 0.075 minor. Wider spans use fixed ticks of 2 and 0.2.
            if (Math.Abs(delta) < 2)
            {
                freqAxis.MajorUnit = Math.Round(Math.Abs(delta) / 10, 4);
                freqAxis.MinorUnit = freqAxis.MajorUnit / 2;
            }
            else
            {
                freqAxis.MajorUnit = 2;
                freqAxis.MinorUnit = 0.2;
            }
            freqAxis.Visible = true;
        }

        internal void InitHarmonics(DoubleOption[] harmonics)
        {
            _initHarm = harmonics.Where(h => h.Checked).ToArray();
        }

        /// <summary>
        /// Rebuilds the harmonic list from scratch each time, so earlier additions do not pile up.
        /// It does nothing until the array overload has stored options.
        /// </summary>
        internal void InitHarmonics()
        {
            if (_initHarm == null) return;
            _harmSource = new List<Harmonic>();
            foreach (var doubleOption in _initHarm)
            {
                AddHarmonic(doubleOption);
            }
            harmAxis.ItemsSource = _harmSource;
        }

        public void InitHarmAxis(SpectrumData spectrumData)
        {
            harmAxis.IsDependent = true;
            // Uses the same index-to-frequency mapping as freqAxis, so harmonic frequencies line
            // up with the spectrum.
            harmAxis.DependentAxisConverter = val => spectrumData.MinFreq + val * spectrumData.FreqStep;
            harmAxis.Reversed = spectrumData.FreqStep < 0;
            harmAxis.AxisLine = new System.Windows.Shapes.Line { StrokeThickness = 0 };
        }

        /// <summary>
        /// Each dictionary entry becomes an axis item: the Key gives the frequency position and the
        /// Value gives the label text.
        /// </summary>
        public void InitMidAxis(SpectrumData spectrumData)
        {
            midAxis.ItemsSource = _midSource;
            midAxis.ItemsValueBinding = new Binding("Key");
            midAxis.ItemsLabelBinding = new Binding("Value");
            midAxis.IsDependent = true;
            midAxis.DependentAxisConverter = val => spectrumData.MinFreq + val * spectrumData.FreqStep;
            midAxis.Reversed = spectrumData.FreqStep < 0;
            midAxis.Visible = _midVisibility;
        }

        public void InitAxesNew()
        {
            chart.View.AxisX.Min = 0;
            // New format: amplitude raw values are hundredths, so a raw 500 reads as 5. The X
            // range is left for SetMaxNew.
            chart.View.AxisY.Max = 500;

            ampAxis.DependentAxisConverter = val => val / 100;
            ampAxis.Visible = true;

            agcAxis.Visible = false;
            timeAxis.Visible = false;
            midAxis.AxisLine = new System.Windows.Shapes.Line { StrokeThickness = 0 };
        }

        public void InitAxesOld()
        {
            chart.View.AxisX.Min = 0;
            // Old format starts with a 0..3000 by 0..500 raw window. SetMaxOld later widens X to
            // the real point count.
            chart.View.AxisX.Max = 3000;
            chart.View.AxisY.Min = 0;
            chart.View.AxisY.Max = 500;

            // Old-format amplitudes are tenths: a raw 500 reads as 50.
            ampAxis.DependentAxisConverter = val => val / 10;
            ampAxis.Visible = true;

            // The AGC axis runs opposite to the raw value: raw 0 reads 100 and raw 500 reads 0.
            agcAxis.DependentAxisConverter = val => (500 - val) / 10 * 2;
            timeAxis.AxisLine = new System.Windows.Shapes.Line { StrokeThickness = 0 };
            timeAxis.Visible = true;

            midAxis.AxisLine = new System.Windows.Shapes.Line { StrokeThickness = 0 };

            timeAxis.IsDependent = true;
            // Both AGC series are tied to the AGC axis by name, so they follow its scale rather
            // than the amplitude axis.
            agcPlot.AxisY = "agcAxis";
            agcWidePlot.AxisY = "agcAxis";
        }

        /// <summary>
        /// Only hides the axes. Their converters and sources stay in place, so the next load can
        /// show them again.
        /// </summary>
        private void ClearAxes()
        {
            freqAxis.Visible = false;
            harmAxis.Visible = false;
            midAxis.Visible = false;
            agcAxis.Visible = false;
            timeAxis.Visible = false;
            ampAxis.Visible = false;
        }

        /// <summary>
        /// Does nothing until at least two points exist. It then sizes the X range for the format
        /// and resets the zoom.
        /// </summary>
        public void SetMax()
        {
            if (_spectrumData == null ||
                PointsCount <= 1)
                return;
            if (_isNew)
                SetMaxNew();
            else
                SetMaxOld();
            FitToView();
        }

        public void SetMaxOld()
        {
            if (PointsCount <= 1) return;
            BeginUpdate();
            chart.View.AxisX.Max = PointsCount;
            // Integer division: 3500 points with _nAver 4 give 3500/1000 = 3, times 4 = 12
            // seconds. Wideband data halves this to 6, matching the /2000 time converter in
            // InitItemsSource.
            var max = PointsCount / 1000 * _nAver;
            timeAxis.Max = _spectrumData == null || !_spectrumData.IsWideBand ? max : max / 2;
            // Wider ticks for long old-format spectra keep the frequency labels from crowding.
            if (_spectrumData != null && PointsCount > 8000) freqAxis.MajorUnit = 4;
            EndUpdate();
        }

        public void SetMaxNew()
        {
            if (_spectrumData == null || _spectrumData.LastNum == 0) return;
            BeginUpdate();
            chart.View.AxisX.Max = PointsCount;
            // Doubles the tick set by InitFreqAxis, for example 2 to 4, when there are more than
            // 12000 points.
            if (PointsCount > 12000) freqAxis.MajorUnit *= 2;
            EndUpdate();
        }

        /// <summary>
        /// Finds samples above the raw ceiling of 500 in the normal and, for wideband, the wide
        /// points. It keeps one peak per cluster and adds an invisible symbol series that shows a
        /// label for each peak.
        /// </summary>
        private void AddLargeValues()
        {
            if (_spectrumData == null) return;
            var larges = _spectrumData.SpectrumPoints.Where(sp => sp.Spec > 500);
            var spptsL = CollectLargeValues(larges).ToList();
            if (IsWideBand)
            {
                larges = _spectrumData.SpectrumWidePoints.Where(sp => sp.Spec > 500);
                if (larges.Count() > 0)
                {
                    var spptsW = CollectLargeValues(larges);
                    spptsL.AddRange(spptsW);
                }
            }
            if (spptsL.Count == 0) return;
            BeginUpdate();
            _dsLarge = new XYDataSeries
            {
                ChartType = ChartType.Symbols,
                SymbolSize = new System.Windows.Size(0, 0),
                PointLabelTemplate = (DataTemplate)Resources["lblMax"],
                ItemsSource = spptsL,
                XValueBinding = new Binding("Number"),
                ValuesSource = spptsL.Select(p => 500)
            };
            chart.Data.Children.Add(_dsLarge);
            EndUpdate();
        }

        /// <summary>
        /// Collapses peaks into clusters by index distance. A point more than 100 indices past the
        /// current kept peak starts a new cluster; a closer, higher point replaces the kept peak.
        /// Example: (10,600), (50,700), (130,550), (300,650) keep 50, then drop 130 (80 away and
        /// lower), then add 300.
        /// </summary>
        private IEnumerable<SpectrumPoint> CollectLargeValues(IEnumerable<SpectrumPoint> larges)
        {
            if (!larges.Any()) return new List<SpectrumPoint>();
            // The input is already filtered to Spec > 500, so this is the first element.
            var psp = larges.FirstOrDefault(sp => sp.Spec > 500);
            var sppts = new List<SpectrumPoint> { psp };
            foreach (var point in larges.Skip(1))
            {
                if ((point.Number - psp.Number) > 100)
                {
                    sppts.Add(point);
                    psp = point;
                }
                else if (point.Spec > psp.Spec)
                {
                    sppts[sppts.Count() - 1] = point;
                    psp = point;
                }
            }
            return sppts;
        }

        private void ClearLargeValues()
        {
            // Removes the peak-label series only if it is still in the chart, so calling this
            // twice does nothing more.
            if (!chart.Data.Children.Contains(_dsLarge)) return;
            chart.Data.Children.Remove(_dsLarge);
            _dsLarge = null;
        }

        private void ChartMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only one standard wheel notch (±120) zooms. Other delta values, such as from
            // high-resolution wheels, are ignored.
            switch (e.Delta)
            {
                case -120:
                    Scale(false);
                    break;
                case 120:
                    Scale(true);
                    break;
            }
        }

        /// <summary>
        /// Adds a vertical and a horizontal marker on their own layer. Each follows the mouse and
        /// shows the value under it.
        /// </summary>
        private void AddCoursorMarkers()
        {
            var panel = new ChartPanel();
            _vmarker = CreateMarker(false);
            panel.Children.Add(_vmarker);
            _vmarker.Action = ChartPanelAction.MouseMove;

            _hmarker = CreateMarker(true);
            panel.Children.Add(_hmarker);
            _hmarker.Action = ChartPanelAction.MouseMove;

            chart.View.Layers.Add(panel);
        }

        private ChartPanelObject CreateMarker(bool isHorizontal)
        {
            var marker = new ChartPanelObject
            {
                AxisX = freqAxis.Name,
                AxisY = ampAxis.Name,
            };

            var border = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.Lime),
                Padding = new Thickness(2)
            };
            var textBlock = new TextBlock()
            {
                Foreground = new SolidColorBrush(Colors.Black),
                FontSize = 12,
                FontStyle = FontStyles.Oblique,
                FontWeight = FontWeights.DemiBold
            };
            var bindingMarker = new Binding { Source = marker };
            if (isHorizontal)
            {
                border.BorderThickness = new Thickness(0, 0.5, 0, 0);
                border.Margin = new Thickness(0, -1, 0, 0);
                marker.VerticalAlignment = VerticalAlignment.Top;
                bindingMarker.StringFormat = "{0:#.##}";
                bindingMarker.Path = new PropertyPath("DataPoint.Y");
                // A NaN X with a fixed Y makes the horizontal line span the plot width. Its label
                // shows Y with up to two decimals.
                marker.DataPoint = new Point(double.NaN, 0.5);
            }
            else
            {
                border.BorderThickness = new Thickness(0.5, 0, 0, 0);
                border.Margin = new Thickness(-1, 0, 0, 0);
                marker.HorizontalAlignment = HorizontalAlignment.Left;
                bindingMarker.StringFormat = "{0:#.####}";
                bindingMarker.Path = new PropertyPath("DataPoint.X");
                // The vertical marker is the mirror case: a NaN Y with X shown to four decimals.
                marker.DataPoint = new Point(0.5, double.NaN);
                textBlock.VerticalAlignment = VerticalAlignment.Top;
            }
            textBlock.SetBinding(TextBlock.TextProperty, bindingMarker);
            border.Child = textBlock;
            // Hit testing is off so the marker visuals do not catch the mouse events meant for the
            // chart underneath.
            border.IsHitTestVisible = false;
            marker.Content = border;
            return marker;
        }

        private void ChartMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A scale of 1 means the chart is not zoomed and there is nothing to pan, so the hand
            // cursor is shown only when zoomed.
            if (Math.Abs(chart.View.AxisX.Scale - 1) < double.Epsilon) return;
            chart.Cursor = Cursors.Hand;
        }
        private void ChartMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            chart.Cursor = Cursors.Arrow;
        }

        private void ChartMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            chart.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Button handler. Clearing _floatScale lets FloatScale run again after a reset.
        /// </summary>
        private void FitToView(object sender, RoutedEventArgs e)
        {
            _floatScale = false;
            FitToView();
        }

        /// <summary>
        /// A scale of 1 shows the whole axis range. The AGC axis is reset too, so it stays aligned
        /// with the Y axis.
        /// </summary>
        private void FitToView()
        {
            BeginUpdate();
            chart.View.AxisX.Scale = 1;
            chart.View.AxisY.Scale = 1;
            agcAxis.Scale = 1;
            EndUpdate();
        }
        /// <summary>
        /// Lowers the Y maximum to 10 raw units above the highest labelled peak. It needs peak
        /// labels to exist and runs only once until FitToView clears the flag.
        /// </summary>
        private void FloatScale(object sender, RoutedEventArgs e)
        {
            if (_floatScale) return;
            if (_dsLarge == null || _dsLarge.ItemsSource == null ||
                Enumerable.Cast<SpectrumPoint>(_dsLarge.ItemsSource).Count() == 0) return;
            BeginUpdate();
            chart.View.AxisY.Max = Enumerable.Cast<SpectrumPoint>(_dsLarge.ItemsSource)
                .Max(sp => sp.Spec) + 10;
            chart.View.AxisY.Scale = 1;
            agcAxis.Scale = 1;
            _floatScale = true;
            EndUpdate();
        }

        /// <summary>
        /// Smaller scale values show a smaller part of the range. Each wheel notch changes X, Y and
        /// the AGC axis by 0.2 together, so the overlays stay aligned.
        /// </summary>
        private void Scale(bool zoomIn)
        {
            BeginUpdate();
            if (zoomIn)
            {
                chart.View.AxisX.Scale -= 0.2;
                chart.View.AxisY.Scale -= 0.2;
                agcAxis.Scale -= 0.2;
            }
            else
            {
                chart.View.AxisX.Scale += 0.2;
                chart.View.AxisY.Scale += 0.2;
                agcAxis.Scale += 0.2;
            }
            EndUpdate();
        }

        /// <summary>
        /// Disables the control and shows the wait cursor while the chart batches changes. Each
        /// call must be paired with EndUpdate, which redraws and re-enables.
        /// </summary>
        private void BeginUpdate()
        {
            IsEnabled = false;
            chart.BeginUpdate();
            chart.Cursor = Cursors.Wait;
        }

        private void EndUpdate()
        {
            chart.Cursor = Cursors.Arrow;
            chart.EndUpdate();
            IsEnabled = true;
        }

        internal void SetNotAvailable()
        {
            if (_spectrumData != null)
                _spectrumData.NotAvailable = true;
        }

        /// <summary>
        /// Sizes the axes, records the spectrum's inner band tags for later clean-up, and adds the
        /// peak labels. It relies on the series sources set by InitSpectrumData.
        /// </summary>
        public void PostProcess()
        {
            if (_spectrumData == null) return;
            SetMax();
            if (_spectrumData.InnerBands != null)
            {
                InnerBands.AddRange(_spectrumData.InnerBands);
            }
            AddLargeValues();
        }

        /// <summary>
        /// Stores the pinned range in displayed units and applies it at once.
        /// </summary>
        internal void FixYAxis(bool fix, int min, int max)
        {
            _fix = fix;
            _min = min;
            _max = max;
            FixYAxis();
        }

        internal void FixYAxis()
        {
            BeginUpdate();
            chart.View.AxisY.AutoMin = !_fix;
            chart.View.AxisY.AutoMax = !_fix;
            if (_fix)
            {
                // Displayed limits are converted back to raw units with the same factor the
                // amplitude converter divides by: old-format 0..50 becomes raw 0..500, new-format
                // becomes 0..5000.
                chart.View.AxisY.Min = _isNew ? _min * 100 : _min * 10;
                chart.View.AxisY.Max = _isNew ? _max * 100 : _max * 10;
            }
            FitToView();
            EndUpdate();
        }

        internal void HideSummary()
        {
            spectrumStatistic.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the markers and scale buttons, lays the chart out at 1180x780, renders it at 96
        /// dpi with a 20-pixel margin, and writes &lt;folder&gt;/&lt;name&gt;.png. It needs
        /// LoadSpectra to have created the markers.
        /// </summary>
        public void SavePlot(string folder, string name)
        {
            if (_spectrumData.SpectrumPoints.Count == 0) return;
            var path = Path.Combine(folder, name) + ".png";

            _vmarker.Visibility = Visibility.Collapsed;
            _hmarker.Visibility = Visibility.Collapsed;
            scaleButtons.Visibility = Visibility.Collapsed;

            // The on-screen size is kept so the finally block can restore the layout after the
            // temporary export size.
            var origSize = new Size((int)chart.ActualWidth, (int)chart.ActualHeight);
            try
            {
                var size = new Size(1180, 780);
                chart.Measure(size);
                chart.Arrange(new Rect(size));

                var rtb = new RenderTargetBitmap(
                    (int)chart.ActualWidth + 20, (int)chart.ActualHeight + 20,
                    96d, 96d, PixelFormats.Default);
                rtb.Render(chart);

                var pngFile = new PngBitmapEncoder();
                pngFile.Frames.Add(BitmapFrame.Create(rtb));

                using (var stream = new FileStream(path, FileMode.Create))
                {
                    pngFile.Save(stream);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                chart.Measure(origSize);
                chart.Arrange(new Rect(origSize));
            }

            _vmarker.Visibility = Visibility.Visible;
            _hmarker.Visibility = Visibility.Visible;
            scaleButtons.Visibility = Visibility.Visible;
            return;
        }

        /// <summary>
        /// Adds every multiple of harm inside the shown frequency range. Example: harm 10.23 over
        /// 1560..1580 starts at ceil(1560/10.23) = 153, gives 1565.19 and 1575.42, and stops at
        /// 1585.65.
        /// </summary>
        public void AddHarmonic(double harm, string description)
        {
            if (_spectrumData == null) return;

            // Before data is sized, the axis maximum stands in for the point count.
            var maxNum = PointsCount <= 1 ? chart.View.AxisX.Max : PointsCount;
            var minFreq = _spectrumData.MinFreq;
            var maxFreq = _spectrumData.MinFreq + maxNum * _spectrumData.FreqStep;

            // With a negative step the computed end frequency is the lower one, so the bounds are
            // swapped to keep minFreq below maxFreq.
            if (_spectrumData.FreqStep < 0)
            {
                minFreq = maxFreq;
                maxFreq = _spectrumData.MinFreq;
            }
            var numHarm = (int)Math.Ceiling(minFreq / harm);
            var curFreq = harm * numHarm;
            while (curFreq < maxFreq)
            {
                _harmSource.Add(new Harmonic { Freq = harm, MultiplyFreq = curFreq });
                curFreq = harm * ++numHarm;
            }
        }

        /// <summary>
        /// A checked option adds its multiples unless that base frequency is already listed. An
        /// unchecked option removes every multiple of it.
        /// </summary>
        public void AddHarmonic(DoubleOption harm)
        {
            if (harm.Checked)
            {
                if (!_harmSource.Any(f => Math.Abs(f.Freq - harm.Value) < double.Epsilon))
                    AddHarmonic(harm.Value, harm.Description);
            }
            else
            {
                var harms = _harmSource.Where(f => Math.Abs(f.Freq - harm.Value) < double.Epsilon).ToList();
                foreach (var dub in harms)
                {
                    _harmSource.Remove(dub);
                }
            }
            BeginUpdate();
            // The list raises no change events, so the source is cleared and set again to make the
            // axis re-read it.
            harmAxis.ItemsSource = null;
            harmAxis.ItemsSource = _harmSource;
            EndUpdate();
        }

        /// <summary>
        /// ShowAGC, ShowFilt and ShowAjm store the flag and apply it at once. The stored flag is
        /// reused when plots are rebuilt.
        /// </summary>
        public void ShowAGC(bool visibility)
        {
            _agcVisibility = visibility;
            SetAgcVisibility();
        }

        public void ShowFilt(bool visibility)
        {
            _filtVisibility = visibility;
            SetFiltVisibility();
        }

        public void ShowAjm(bool visibility)
        {
            _ajmVisibility = visibility;
            SetAjmVisibility();
        }

        public void SetAgcVisibility()
        {
            agcPlot.Visibility = _agcVisibility ? Visibility.Visible : Visibility.Collapsed;
            agcWidePlot.Visibility = _agcVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetFiltVisibility()
        {
            freqPlot.Visibility = _filtVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetAjmVisibility()
        {
            ajmPlot.Visibility = _ajmVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only stores the flag. It takes effect during the next post-processing pass in
        /// SetSpectrumData.
        /// </summary>
        public void ShowHarm(bool visibility)
        {
            _harmVisibility = visibility;
        }

        /// <summary>
        /// Showing harmonics rebinds the axis converter to the current spectrum and rebuilds the
        /// list from the stored options.
        /// </summary>
        private void SetHarmVisibility()
        {
            harmAxis.Visible = _harmVisibility;
            if (_harmVisibility)
            {
                InitHarmAxis(_spectrumData);
                InitHarmonics();
            }
        }

        public void ShowMid(bool visibility)
        {
            _midVisibility = visibility;
            // midAxis is a XAML field and is null until the markup is loaded. The flag is still
            // kept and InitMidAxis applies it later.
            if (midAxis == null) return;
            SetMidVisibility();
        }

        private void SetMidVisibility()
        {
            midAxis.Visible = _midVisibility;
        }

        /// <summary>
        /// Replaces any earlier filter with averaged copies of the spectrum and of the AGC max and
        /// min, plus the wide points for wideband data, and hides the raw plots. The shared
        /// "filered" tag lets ClearFilters find these series.
        /// </summary>
        public void ApplyFilter(SpectrumMode mode, int resolution)
        {
            ClearFilters();
            var ds = new XYDataSeries
            {
                ChartType = ChartType.Line,
                XValueBinding = new Binding("Number"),
                ValueBinding = new Binding("Spec"),
                ConnectionStrokeThickness = 0.5,
                ConnectionStroke = SetFilteredColor(mode),
                Display = SeriesDisplay.SkipNaN,
                Tag = "filered",
                ItemsSource = SpectrumFilter.ApplayAverage(mode, resolution, _spectrumData.SpectrumPoints),
                Label = mode + " " + resolution
            };

            var dsAgc = new XYDataSeries
            {
                ChartType = ChartType.Line,
                XValueBinding = new Binding("Number"),
                ValueBinding = new Binding("AgcMax"),
                ConnectionStrokeThickness = 0.5,
                ConnectionStroke = Brushes.Red,
                AxisY = "agcAxis",
                Display = SeriesDisplay.SkipNaN,
                Tag = "filered",
                ItemsSource = SpectrumFilter.ApplayAverage(mode, resolution, _spectrumData.SpectrumPoints),
                Label = mode + " " + resolution,
                Visibility = Visibility.Collapsed
            };

            var dsAgcMin = new XYDataSeries
            {
                ChartType = ChartType.Line,
                XValueBinding = new Binding("Number"),
                ValueBinding = new Binding("AgcMin"),
                ConnectionStrokeThickness = 0.5,
                ConnectionStroke = Brushes.Blue,
                AxisY = "agcAxis",
                Display = SeriesDisplay.SkipNaN,
                Tag = "filered",
                ItemsSource = SpectrumFilter.ApplayAverage(mode, resolution, _spectrumData.SpectrumPoints),
                Label = mode + " " + resolution,
            };

            BeginUpdate();
            chart.Data.Children.Add(ds);
            chart.Data.Children.Add(dsAgc);
            chart.Data.Children.Add(dsAgcMin);

            if (_spectrumData.IsWideBand)
            {
                var wideds = new XYDataSeries
                {
                    ChartType = ChartType.Line,
                    XValueBinding = new Binding("Number"),
                    ValueBinding = new Binding("Spec"),
                    ConnectionStrokeThickness = 0.5,
                    ConnectionStroke = SetFilteredColor(mode),
                    Display = SeriesDisplay.SkipNaN,
                    Tag = "filered",
                    ItemsSource = SpectrumFilter.ApplayAverage(mode, resolution, _spectrumData.SpectrumWidePoints),
                    Label = mode + " " + resolution
                };
                chart.Data.Children.Add(wideds);
            }
            freqPlot.Visibility = Visibility.Hidden;
            freqWidePlot.Visibility = Visibility.Hidden;
            agcPlot.Visibility = Visibility.Hidden;
            EndUpdate();
        }

        /// <summary>
        /// max mode gives firebrick, min gives dark green, and any other mode gives sienna.
        /// </summary>
        public static Brush SetFilteredColor(SpectrumMode mode)
        {
            return new SolidColorBrush(mode == SpectrumMode.max ?
                Colors.Firebrick : mode == SpectrumMode.min ? Colors.DarkGreen : Colors.Sienna);
        }

        /// <summary>
        /// Removes every series tagged "filered", then shows the raw spectrum plots again and
        /// brings back the AGC plots only if the AGC flag is set.
        /// </summary>
        public void ClearFilters()
        {
            foreach (var xyDataSeries in chart.Data.Children.OfType<FrameworkElement>().
                Select(frEl => new { frEl, ds = frEl as XYDataSeries })
                .Where(a => a.ds != null && (string)a.ds.Tag == "filered").Select(a => a.ds).ToList())
            {
                chart.Data.Children.Remove(xyDataSeries);
            }
            freqPlot.Visibility = Visibility.Visible;
            freqWidePlot.Visibility = Visibility.Visible;
            SetAgcVisibility();
        }

        private void TimeAxisAnnoCreated(object sender, AnnoCreatedEventArgs e)
        {
            var tb = e.Label as TextBlock;
            if (tb == null) return;
            tb.Text = $"{e.Value}s. ";
            // Labels past the time axis maximum set by SetMaxOld are hidden, so the axis does not
            // show seconds beyond the data.
            if (e.Value > timeAxis.Max)
                tb.Visibility = Visibility.Hidden;
        }

        private void TimeWideAxisAnnoCreated(object sender, AnnoCreatedEventArgs e)
        {
            var tb = e.Label as TextBlock;
            if (tb == null) return;
            tb.Text = $"{e.Value}s. ";
            // The wideband time axis hides negative labels instead.
            if (e.Value < 0)
                tb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Binds every plot series to its point collection in the current spectrum. Only old-format
        /// data gets a time converter.
        /// </summary>
        private void InitItemsSource()
        {
            if (_spectrumData == null) return;
            freqPlot.ItemsSource = _spectrumData.SpectrumPoints;
            agcPlot.ItemsSource = _spectrumData.SpectrumPoints;
            freqWidePlot.ItemsSource = _spectrumData.SpectrumWidePoints;
            agcWidePlot.ItemsSource = _spectrumData.SpectrumWidePoints;
            ajmPlot.ItemsSource = _spectrumData.SpectrumAjmPoints;
            chanPlot.ItemsSource = _spectrumData.SpectrumChanPoints;
            bPlot.ItemsSource = _spectrumData.SpectrumPointsB;
            if (_isNew) return;
            timeAxis.DependentAxisConverter =
                val => _spectrumData.IsWideBand ? val / 2000 * _nAver : val / 1000 * _nAver;
        }

        /// <summary>
        /// Removes overlays and peak labels and hides the axes, but keeps the bound data.
        /// </summary>
        public void ClearPlotter()
        {
            BeginUpdate();
            ClearInnerBand();
            ClearLargeValues();
            ClearAxes();
            EndUpdate();
        }

        /// <summary>
        /// Unlike ClearPlotter, this also empties the series sources and drops the spectrum. A new
        /// SetSpectrumData call is needed before anything else.
        /// </summary>
        public void ClearData()
        {
            ClearDataSources();
            ClearAxes();
            _spectrumData = null;
            DataContext = null;
        }

        public void ClearDataSources()
        {
            freqPlot.ItemsSource = new List<object>();
            agcPlot.ItemsSource = new List<object>();
            freqWidePlot.ItemsSource = new List<object>();
            agcWidePlot.ItemsSource = new List<object>();
            ajmPlot.ItemsSource = new List<object>();
            chanPlot.ItemsSource = new List<object>();
            midAxis.ItemsSource = new List<object>();
        }

        public void ClearAxesData()
        {
            freqAxis.DependentAxisConverter = null;
            harmAxis.DependentAxisConverter = null;
            midAxis.DependentAxisConverter = null;
            timeAxis.DependentAxisConverter = null;
        }

        /// <summary>
        /// Overlays another band's spectrum on this chart's index axis. Each point is converted so
        /// it lands at the index of its own frequency here.
        /// </summary>
        public void AddInnerBand(SpectrumData sp, string tag, bool b = false)
        {
            // Index shift of this chart's start frequency measured in the other band's steps.
            // Example: this start 1570 and other start 1560 with step 0.02 give 500.
            var numOffset = (MinFreq - sp.MinFreq) / sp.FreqStep;
            var nums = b
                ? sp.SpectrumPointsB.Select(p => p.Number - numOffset)
                : sp.SpectrumPoints.Select(p => p.Number - numOffset);
            if (Math.Abs(sp.FreqStep - FreqStep) > double.Epsilon)
            {
                // Rescales to this chart's step: other point 1000 (1580 MHz) gives (1000 - 500) *
                // 0.02 / 0.01 = 1000, which is 1570 + 1000 * 0.01 = 1580 here.
                nums = nums.Select(num => num / FreqStep * sp.FreqStep);
            }
            var specs = b ? sp.SpectrumPointsB.Select(p => p.Spec) : sp.SpectrumPoints.Select(p => p.Spec);
            var ds = new XYDataSeries
            {
                ChartType = ChartType.Line,
                Label = sp.BandToLower,
                XValuesSource = nums,
                ValuesSource = specs,
                ConnectionStroke = BandToColorConverter.BandToColor(sp.Band),
                Tag = tag
            };
            // B overlays get a "b" tag suffix so RemoveInnerBand can tell them apart, and half
            // opacity.
            if (b)
            {
                ds.Tag += "b";
                ds.Opacity = 0.5;
            }
            chart.Data.Children.Add(ds);
            if (!sp.IsWideBand) return;
            // Wide points use the same offset and rescaling and the same colour. They are tagged
            // with a "wide" suffix so removal finds them.
            var numsw = sp.SpectrumWidePoints.Select(p => p.Number - numOffset);
            if (Math.Abs(sp.FreqStep - FreqStep) > double.Epsilon)
                numsw = numsw.Select(num => num / FreqStep * sp.FreqStep);
            var specsw = sp.SpectrumWidePoints.Select(p => p.Spec);
            var dsw = new XYDataSeries
            {
                ChartType = ChartType.Line,
                Label = sp.BandToLower,
                XValuesSource = numsw,
                ValuesSource = specsw,
                ConnectionStroke = ds.ConnectionStroke,
                Tag = tag + "wide"
            };
            chart.Data.Children.Add(dsw);
        }

        /// <summary>
        /// Removes the first series carrying the tag and the first carrying the tag plus "wide".
        /// </summary>
        public void RemoveInnerBand(string tag)
        {
            var ds = chart.Data.Children.FirstOrDefault(ch => ch.Tag != null && ch.Tag.ToString() == tag);
            if (ds != null) chart.Data.Children.Remove(ds);
            var dsw = chart.Data.Children.FirstOrDefault(ch => ch.Tag != null && ch.Tag.ToString() == tag + "wide");
            chart.Data.Children.Remove(dsw);
        }

        /// <summary>
        /// Removes both the normal and the B overlay of each recorded inner band, then forgets the
        /// bands.
        /// </summary>
        public void ClearInnerBand()
        {
            foreach (var band in InnerBands)
            {
                RemoveInnerBand(band);
                RemoveInnerBand(band + "b");
            }
            InnerBands.Clear();
        }

        /// <summary>
        /// The checkbox Tag names the band file. If the file is missing the overlay is skipped, but
        /// the choice is still recorded under the band being shown.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var chb = sender as FrameworkElement;
            if (chb == null) return;
            var band = chb.Tag.ToString();
            var sp = LoadInnerBand(band);
            if (sp != null) AddInnerBand(sp, chb.Tag.ToString());
            if (_innerChBs == null) _innerChBs = new Dictionary<string, List<string>>();
            AddCheckedInnerBand(band, _innerChBs);
        }

        private void CheckBox_CheckedB(object sender, RoutedEventArgs e)
        {
            var chb = sender as FrameworkElement;
            if (chb == null) return;
            var band = chb.Tag.ToString();
            var sp = LoadInnerBand(band);
            if (sp != null) AddInnerBand(sp, chb.Tag.ToString(), true);
            if (_innerChBsB == null) _innerChBsB = new Dictionary<string, List<string>>();
            AddCheckedInnerBand(band, _innerChBsB);
        }

        /// <summary>
        /// Groups checked overlays by the band being shown and skips duplicates, so re-checking a
        /// box adds no second entry.
        /// </summary>
        private void AddCheckedInnerBand(string band, Dictionary<string, List<string>> dict)
        {
            if (!dict.ContainsKey(_spectrumData.Band))
                dict.Add(_spectrumData.Band, new List<string>());
            if (!dict[_spectrumData.Band].Contains(band))
                dict[_spectrumData.Band].Add(band);
        }

        /// <summary>
        /// Returns null when no band folder is set or &lt;band&gt;.json is missing. Otherwise it
        /// deserializes the file into a SpectrumData.
        /// </summary>
        private SpectrumData LoadInnerBand(string band)
        {
            SpectrumData sp = null;
            if (!string.IsNullOrEmpty(_bandFolder))
            {
                var path = Path.Combine(_bandFolder, band + ".json");

                if (File.Exists(path))
                    sp = ConvertUtils.JsonDeserializeFromFile(typeof(SpectrumData), path) as SpectrumData;
            }
            return sp;
        }

        /// <summary>
        /// Returns the current zoom and position of X. GetYScale does the same for Y, so callers
        /// can carry the view over to a later SetXScale/SetYScale.
        /// </summary>
        public ValueTuple<double, double> GetXScale()
        {
            return (chart.View.AxisX.Scale, chart.View.AxisX.Value);
        }

        public ValueTuple<double, double> GetYScale()
        {
            return (chart.View.AxisY.Scale, chart.View.AxisY.Value);
        }

        /// <summary>
        /// Applies at once when loaded. The values are also stored, so UserControl_Loaded can apply
        /// them if the control has not loaded yet.
        /// </summary>
        public void SetXScale(double xScale, double xVal)
        {
            if (IsLoaded)
            {
                chart.View.AxisX.Scale = xScale;
                chart.View.AxisX.Value = xVal;
            }
            _xScale = xScale;
            _xVal = xVal;
        }
        public void SetYScale(double yScale, double yVal)
        {
            if (IsLoaded)
            {
                chart.View.AxisY.Scale = yScale;
                chart.View.AxisY.Value = yVal;
            }
            _yScale = yScale;
            _yVal = yVal;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var chb = sender as FrameworkElement;
            if (chb == null) return;
            RemoveInnerBand(chb.Tag.ToString());
            if (_innerChBs != null)
                RemoveCheckedInnerBand(chb.Tag.ToString(), _innerChBs);
        }

        private void CheckBox_UncheckedB(object sender, RoutedEventArgs e)
        {
            var chb = sender as FrameworkElement;
            if (chb == null) return;
            RemoveInnerBand(chb.Tag.ToString() + "b");
            if (_innerChBsB != null)
                RemoveCheckedInnerBand(chb.Tag.ToString(), _innerChBsB);
        }

        /// <summary>
        /// Does nothing if no overlay was recorded for the band being shown.
        /// </summary>
        private void RemoveCheckedInnerBand(string band, Dictionary<string, List<string>> dict)
        {
            if (!dict.ContainsKey(_spectrumData.Band)) return;
            if (dict[_spectrumData.Band].Contains(band))
                dict[_spectrumData.Band].Remove(band);
        }

        private void CheckBox_Checked_Self(object sender, RoutedEventArgs e)
        {
            // These checkbox handlers can fire while the XAML is still loading, before the plot
            // fields are set, so each one checks for null first.
            if (freqPlot == null || freqWidePlot == null) return;
            freqPlot.Visibility = Visibility.Visible;
            freqWidePlot.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked_Self(object sender, RoutedEventArgs e)
        {
            if (freqPlot == null || freqWidePlot == null) return;
            freqPlot.Visibility = Visibility.Collapsed;
            freqWidePlot.Visibility = Visibility.Collapsed;
        }

        private void CheckBox_Checked_B(object sender, RoutedEventArgs e)
        {
            if (bPlot == null) return;
            bPlot.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked_B(object sender, RoutedEventArgs e)
        {
            if (bPlot == null) return;
            bPlot.Visibility = Visibility.Collapsed;
        }

        private void CheckBox_Checked_Ajm(object sender, RoutedEventArgs e)
        {
            if (ajmPlot == null) return;
            ajmPlot.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked_Ajm(object sender, RoutedEventArgs e)
        {
            if (ajmPlot == null) return;
            ajmPlot.Visibility = Visibility.Collapsed;

        }
        private void CheckBox_Checked_Chan(object sender, RoutedEventArgs e)
        {
            if (chanPlot == null) return;
            chanPlot.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked_Chan(object sender, RoutedEventArgs e)
        {
            if (chanPlot == null) return;
            chanPlot.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Sizes the axes, then applies any stored zoom. A non-zero _xScale marks a pending
        /// restore, so stored Y values are applied only together with a pending X scale.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetMax();
            if (_xScale != 0)
            {
                chart.View.AxisX.Scale = _xScale;
                chart.View.AxisX.Value = _xVal;
                chart.View.AxisY.Scale = _yScale;
                chart.View.AxisY.Value = _yVal;
                _xScale = 0;
                _xVal = 0;
                _yScale = 0;
                _yVal = 0;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Restores a checkbox from what was recorded for the band being shown. Boxes with no
        /// record keep their current state.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var chb = sender as CheckBox;
            if (chb == null) return;
            var band = chb.Tag.ToString();

            if (_innerChBs != null && _innerChBs.ContainsKey(_spectrumData.Band))
                chb.IsChecked = _innerChBs[_spectrumData.Band].Contains(band);
        }

        private void CheckBox_Loaded_B(object sender, RoutedEventArgs e)
        {
            var chb = sender as CheckBox;
            if (chb == null) return;
            var band = chb.Tag.ToString();

            if (_innerChBsB != null && _innerChBsB.ContainsKey(_spectrumData.Band))
                chb.IsChecked = _innerChBsB[_spectrumData.Band].Contains(band);
        }
    }
}
