using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using GnssSpectraData;
using SpectraInterfaces;

namespace GnssSpectraControls
{
    /// <summary>
    /// A spectra view model that also collects a live GNSS spectrum. Values posted to SpecAction
    /// are buffered per antenna and band (AntSpectra) and moved into the band data every NOut
    /// points, at Complete and before the data is saved.
    /// </summary>
    public class DynSpectraViewModelBase : SpectraViewModel, IDynSpectraInterface
    {
        /// <summary>
        /// Log point (mode) names of the band stream, as CollectBandMode describes them.
        /// </summary>
        private const string AjmMode = "ajm";
        private const string ChanMode = "chan";

        private readonly object _sync = new object();

        private bool _isAvail = true;

        private int _nAver = 10;

        private SpectrumParams? _spectrumParams;

        private DateTime _startDate;

        /// <summary>
        /// LastNum the bands of the all-band stream were last set up with; -1 before the first value.
        /// </summary>
        private int _lastNum = -1;

        // The band now arriving in the band stream: its antenna index, band index and mode.
        private int _curAnt = -1;
        private int _curBand = -1;
        private string? _curMode;
        private BandSpectrumValue? _curValue;

        protected AntSpectra[] _antSpecs = new AntSpectra[0];

        protected SpectrumCondition? _conditions;

        public bool IsAvail
        {
            get { return _isAvail; }
            set
            {
                _isAvail = value;
                RaisePropertyChanged(nameof(IsAvail));
            }
        }

        public int AntCount => _antSpecs.Length;

        public ITargetBlock<ISpectrumValue[]>? SpecAction { get; private set; }

        /// <summary>
        /// Points buffered before they go into the band data: the plot view's NOut, at least one.
        /// </summary>
        private int FlushStep => Math.Max(1, SpecContol != null ? SpecContol.NOut : NOut);

        /// <summary>
        /// The all-band stream: each SpectrumValue holds one point of every band (Spect[i] for
        /// band i). Params may come later through InitParamsDyn.
        /// </summary>
        public void InitDyn(ISpectrumParams? spectrumParams = null, int nAver = 10)
        {
            _nAver = nAver;
            _startDate = DateTime.UtcNow;
            SpecAction = new ActionBlock<ISpectrumValue[]>(values => AddPoints(values));
            if (spectrumParams != null)
            {
                InitParamsDyn(spectrumParams);
            }
        }

        /// <summary>
        /// One AntSpectra per antenna (BandsFreqs entry) with all its bands.
        /// </summary>
        public void InitParamsDyn(ISpectrumParams spectrumParams)
        {
            if (!(spectrumParams is SpectrumParams specParams))
                return;

            InitAnts(specParams, specParams.BandsFreqs);
        }

        /// <summary>
        /// The band stream (InitBandTargetBlock): only the given bands, in the given order, of
        /// every antenna that has them.
        /// </summary>
        public void InitDyn(SpectrumParams spectrumParams, string[] bands, int nAver)
        {
            _nAver = nAver;
            _startDate = DateTime.UtcNow;
            InitAnts(spectrumParams, spectrumParams.BandsFreqs.Select(bf => SelectBands(bf, bands)));
        }

        /// <summary>
        /// The target of the band stream: BandSpectrumValue items, one band, antenna and mode
        /// after another.
        /// </summary>
        public void InitBandTargetBlock()
        {
            SpecAction = new ActionBlock<ISpectrumValue[]>(values => AddBandPoints(values));
        }

        /// <summary>
        /// Statistic the receiver reports, per antenna and band in the order of the band data.
        /// </summary>
        public void StatisticUpdate(SpectrumStatistic[][] antStatistic)
        {
            if (antStatistic == null)
                return;

            lock (_sync)
            {
                for (int ant = 0; ant < Math.Min(antStatistic.Length, _antSpecs.Length); ant++)
                {
                    var stats = antStatistic[ant];
                    var data = _antSpecs[ant].SpectrumData;
                    if (stats == null || data == null)
                        continue;

                    for (int i = 0; i < Math.Min(stats.Length, data.Length); i++)
                    {
                        data[i].Statistic = stats[i];
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the posted values, then moves what is still buffered into the band data.
        /// </summary>
        public override async Task Complete()
        {
            if (SpecAction != null)
            {
                await SpecAction.Completion;
            }

            Notify(FlushAll(), null);
        }

        /// <summary>
        /// The collected capture: bands of the first antenna, and per antenna when there are more.
        /// </summary>
        public override SpectrumInfoBase GetSpectrumToSave(IReceiverSpectrumInfo staticInfo, DateTime date, string? title = "GNSS Spectrum")
        {
            Notify(FlushAll(), null);

            lock (_sync)
            {
                var spectrum = new ReceiverSpectrum
                {
                    title = title,
                    date = _startDate == default(DateTime) ? date : _startDate,
                    EndDate = date,
                    conditions = _conditions,
                    Spectrums = _antSpecs.Length > 0 ? BandsOf(_antSpecs[0]) : new SpectrumData[0]
                };

                if (_antSpecs.Length > 1)
                {
                    spectrum.AntSpectra = _antSpecs.Select(BandsOf).ToArray();
                }

                if (staticInfo != null)
                {
                    spectrum.receiver_info = staticInfo;
                }

                return spectrum;
            }
        }

        /// <summary>
        /// The band of the first antenna that holds points of it, else of the first antenna.
        /// </summary>
        public override SpectrumData GetSpectrumBandToSave(string band)
        {
            Notify(FlushAll(), null);

            lock (_sync)
            {
                var found = _antSpecs.Select(a => a.SpectrumData?.FirstOrDefault(d => d.Band == band))
                    .Where(d => d != null).ToList();
                return found.FirstOrDefault(d => d!.IsNotEmpty) ?? found.FirstOrDefault()!;
            }
        }

        private void InitAnts(SpectrumParams specParams, IEnumerable<AntSpectrumParams> antParams)
        {
            lock (_sync)
            {
                _spectrumParams = specParams;
                _lastNum = -1;
                _curAnt = -1;
                _curBand = -1;
                _curMode = null;
                _curValue = null;
                _antSpecs = antParams.Where(p => p != null).Select(p =>
                {
                    var antSpectra = new AntSpectra();
                    antSpectra.InitDyn(p);
                    return antSpectra;
                }).ToArray();
            }

            if (SpecContol is ISpectrumBandsControl bandsControl && _antSpecs.Length > 0)
            {
                bandsControl.InitDyn(_antSpecs[0].SpectrumData, _nAver);
            }
        }

        private static AntSpectrumParams SelectBands(BandFreqs bandFreqs, string[] bands)
        {
            if (bands == null)
                return bandFreqs;

            int[] inds = bands.Select(b => Array.IndexOf(bandFreqs.Bands, b)).Where(i => i >= 0).ToArray();
            return new AntSpectrumParams
            {
                Bands = inds.Select(i => bandFreqs.Bands[i]).ToArray(),
                MinFreq = inds.Select(i => ValueAt(bandFreqs.MinFreq, i)).ToArray(),
                FreqSteps = bandFreqs.FreqSteps == null ? null : inds.Select(i => ValueAt(bandFreqs.FreqSteps, i)).ToArray()
            };
        }

        private static double ValueAt(double[] values, int i)
        {
            return values != null && i < values.Length ? values[i] : double.NaN;
        }

        private static SpectrumData[] BandsOf(AntSpectra antSpectra)
        {
            return antSpectra.SpectrumData?.Cast<SpectrumData>().ToArray() ?? new SpectrumData[0];
        }

        private void AddPoints(ISpectrumValue[] values)
        {
            var spectrumValues = values?.OfType<SpectrumValue>().ToArray();
            if (spectrumValues == null || spectrumValues.Length == 0)
                return;

            List<string> flushed;
            lock (_sync)
            {
                // The all-band stream has no antenna tag, so it fills the first antenna.
                if (_antSpecs.Length == 0 || _antSpecs[0].SpectrumData == null || _antSpecs[0].SpectrumData.Length == 0)
                    return;

                var antSpectra = _antSpecs[0];
                int lastNum = _spectrumParams?.LastNum ?? 0;
                if (lastNum != _lastNum)
                {
                    antSpectra.InitBands(lastNum);
                    _lastNum = lastNum;
                }

                antSpectra.AddPointsDyn(spectrumValues, lastNum);

                flushed = antSpectra.TmpPoints[0].Count >= FlushStep ? Flush(antSpectra) : new List<string>();
            }

            Notify(flushed, null);
        }

        private void AddBandPoints(ISpectrumValue[] values)
        {
            var bandValues = values?.OfType<BandSpectrumValue>().ToArray();
            if (bandValues == null || bandValues.Length == 0)
                return;

            var flushed = new List<string>();
            var notAvailable = new List<string>();
            lock (_sync)
            {
                // Runs of values of one band, antenna, mode and time tag go in together.
                int start = 0;
                for (int i = 1; i <= bandValues.Length; i++)
                {
                    if (i < bandValues.Length && SameRun(bandValues[i], bandValues[start]))
                        continue;

                    AddBandRun(bandValues.Skip(start).Take(i - start).ToArray(), flushed, notAvailable);
                    start = i;
                }
            }

            Notify(flushed, notAvailable);
        }

        private static bool SameRun(BandSpectrumValue a, BandSpectrumValue? b)
        {
            return b != null && a.Band == b.Band && a.Ant == b.Ant && a.LogPint == b.LogPint && a.TimeTag == b.TimeTag;
        }

        private void AddBandRun(BandSpectrumValue[] run, List<string> flushed, List<string> notAvailable)
        {
            var first = run[0];
            if (!SameRun(first, _curValue))
            {
                AddFlushed(flushed, FlushBand());

                _curValue = first;
                _curMode = first.LogPint;
                // Antennas are lettered from 'a'; a value without an antenna is of the first one.
                _curAnt = first.Ant == default(char) ? 0 : first.Ant - 'a';
                _curBand = -1;
                if (_curAnt < 0 || _curAnt >= _antSpecs.Length || _antSpecs[_curAnt].SpectrumBands == null)
                    return;

                var antSpectra = _antSpecs[_curAnt];
                _curBand = Array.IndexOf(antSpectra.SpectrumBands, first.Band);
                if (_spectrumParams != null)
                {
                    antSpectra.SetFreqStep(first.Band, _spectrumParams);
                }

                antSpectra.InitBand(_spectrumParams?.LastNum ?? 0, first.Band, first.TimeTag, first.LogPint, first.Ant);
                if (_curBand >= 0 && antSpectra.SpectrumData[_curBand].NotAvailable)
                {
                    notAvailable.Add(first.Band);
                }
            }

            if (_curBand < 0)
                return;

            _antSpecs[_curAnt].AddBandPointsDyn(run);
            if (_antSpecs[_curAnt].TmpPoints[_curBand].Count >= FlushStep)
            {
                AddFlushed(flushed, FlushBand());
            }
        }

        private static void AddFlushed(List<string> flushed, string? band)
        {
            if (band != null && !flushed.Contains(band))
            {
                flushed.Add(band);
            }
        }

        /// <summary>
        /// Moves the buffered points of the band now arriving into the trace of its mode. A point
        /// sent again (a repeated sweep) replaces the one with the same number.
        /// </summary>
        private string? FlushBand()
        {
            if (_curAnt < 0 || _curAnt >= _antSpecs.Length || _curBand < 0)
                return null;

            var antSpectra = _antSpecs[_curAnt];
            var tmp = antSpectra.TmpPoints[_curBand];
            if (tmp.Count == 0)
                return null;

            var data = antSpectra.SpectrumData[_curBand];
            var points = string.Equals(_curMode, AjmMode, StringComparison.OrdinalIgnoreCase) ? data.SpectrumAjmPoints
                : string.Equals(_curMode, ChanMode, StringComparison.OrdinalIgnoreCase) ? data.SpectrumChanPoints
                : data.SpectrumPoints;

            foreach (var point in tmp)
            {
                Put(points, point);
            }

            tmp.Clear();
            return data.Band;
        }

        private static void Put(List<SpectrumPoint> points, SpectrumPoint point)
        {
            if (points.Count == 0 || points[points.Count - 1].Number < point.Number)
            {
                points.Add(point);
                return;
            }

            // Points are numbered one after another, so the place of a number is known first.
            int ind = point.Number - points[0].Number;
            if (ind < 0 || ind >= points.Count || points[ind].Number != point.Number)
            {
                ind = points.FindIndex(p => p.Number == point.Number);
            }

            if (ind >= 0)
                points[ind] = point;
            else
                points.Add(point);
        }

        /// <summary>
        /// Moves the buffered points of the all-band stream: band i into its points, the bands
        /// the receiver scans twice into their wide points.
        /// </summary>
        private static List<string> Flush(AntSpectra antSpectra)
        {
            var bands = new List<string>();
            if (antSpectra.SpectrumData == null)
                return bands;

            for (int i = 0; i < antSpectra.SpectrumData.Length; i++)
            {
                if (antSpectra.TmpPoints[i].Count == 0)
                    continue;

                antSpectra.SpectrumData[i].SpectrumPoints.AddRange(antSpectra.TmpPoints[i]);
                antSpectra.TmpPoints[i].Clear();
                AddFlushed(bands, antSpectra.SpectrumData[i].Band);
            }

            if (antSpectra.TmpPointsToPaste == null)
                return bands;

            foreach (var paste in antSpectra.TmpPointsToPaste)
            {
                if (paste.Value.Count == 0)
                    continue;

                var data = antSpectra.SpectrumData.FirstOrDefault(d => d.Band == paste.Key);
                if (data != null)
                {
                    data.SpectrumWidePoints.AddRange(paste.Value);
                    AddFlushed(bands, data.Band);
                }

                paste.Value.Clear();
            }

            return bands;
        }

        private List<string> FlushAll()
        {
            lock (_sync)
            {
                var bands = new List<string>();
                AddFlushed(bands, FlushBand());
                foreach (var antSpectra in _antSpecs)
                {
                    foreach (var band in Flush(antSpectra))
                    {
                        AddFlushed(bands, band);
                    }
                }

                return bands;
            }
        }

        /// <summary>
        /// Tells a band-by-band plot view which bands got points and which are not available.
        /// Runs outside the lock, since the view may wait for its own thread.
        /// </summary>
        private void Notify(IEnumerable<string> flushed, IEnumerable<string>? notAvailable)
        {
            if (!(SpecContol is ISpectrumBandsControl bandsControl))
                return;

            foreach (var band in notAvailable ?? Enumerable.Empty<string>())
            {
                bandsControl.SetNotAvailable(band);
            }

            foreach (var band in flushed)
            {
                bandsControl.SetMax(band);
            }
        }
    }
}
