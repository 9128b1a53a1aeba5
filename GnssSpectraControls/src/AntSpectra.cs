/*
 * Stages incoming spectrum samples for each frequency band before they reach that band's
 * SpectrumDataWrapper. InitDyn or InitData builds one wrapper and one staging list for each
 * distinct band. When the band list repeats a band, the trailing repeats get their own lists in
 * TmpPointsToPaste. AddPointsDyn splits each multi-band sample across these lists and fills
 * numbering gaps with NaN points. InitBand selects one band, which AddBandPointsDyn then feeds.
 * InitBands reads parameters that only InitDyn stores, so InitDyn must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GnssSpectraData;
using SpectraInterfaces;

namespace GnssSpectraControls
{
    public class AntSpectra
    {
        private AntSpectrumParams _spectrumParams;

        /// <summary>
        /// Index into SpectrumBands and TmpPoints of the band chosen by InitBand. A value of -1
        /// means no band is chosen, and AddBandPointsDyn then ignores its input.
        /// </summary>
        private int _curInd = -1;

        /// <summary>
        /// Staging lists parallel to SpectrumData: entry i gathers the points for SpectrumBands[i].
        /// </summary>
        public List<SpectrumPoint>[] TmpPoints { get; private set; }

        /// <summary>
        /// Lists for the repeated entries of the band list, keyed by band name; points here carry
        /// numbers shifted by lastNum.
        /// </summary>
        public Dictionary<string, List<SpectrumPoint>> TmpPointsToPaste { get; private set; }

        public SpectrumDataWrapper[] SpectrumData { get; private set; }

        public string[] SpectrumBands { get; set; }

        internal void InitDyn(AntSpectrumParams spectrumParams)
        {
            if (spectrumParams == null)
                return;
            _curInd = -1;
            _spectrumParams = spectrumParams;
            // Distinct keeps first-occurrence order, and MinFreq[i] and FreqSteps[i] are read with
            // the same i, so Bands must list each band once first and put any repeats after. For
            // example, Bands [L1, L2, L1] gives two wrappers and one paste list for L1.
            SpectrumBands = spectrumParams.Bands.Distinct().ToArray();
            SpectrumData = SpectrumBands.Select(band => new SpectrumDataWrapper(band)).ToArray();
            TmpPoints = new List<SpectrumPoint>[SpectrumData.Length];
            for (int i = 0; i < SpectrumData.Length; i++)
            {
                TmpPoints[i] = new List<SpectrumPoint>();
                SpectrumData[i].MinFreqRaw = spectrumParams.MinFreq[i];
                if (spectrumParams.FreqSteps != null && spectrumParams.FreqSteps.Length > i)
                    SpectrumData[i].FreqStepRaw = spectrumParams.FreqSteps[i];
            }
            // With no repeated entries there is nothing to paste, so the method stops here.
            if (spectrumParams.Bands.Length - SpectrumData.Length == 0)
                return;
            TmpPointsToPaste = new Dictionary<string, List<SpectrumPoint>>();
            // Entries past the distinct count are the repeats; a band repeated several times still
            // gets only one list.
            for (int i = SpectrumData.Length; i < spectrumParams.Bands.Length; i++)
            {
                var band = spectrumParams.Bands[i];
                if (!TmpPointsToPaste.Keys.Contains(band))
                    TmpPointsToPaste.Add(band, new List<SpectrumPoint>());
            }
        }

        /// <summary>
        /// Builds the same structures as InitDyn, but leaves _curInd and the stored parameters
        /// untouched, so InitBands still reads the parameters from the last InitDyn.
        /// </summary>
        internal void InitData(AntSpectrumParams spectrumParams)
        {
            SpectrumBands = spectrumParams.Bands.Distinct().ToArray();
            SpectrumData = SpectrumBands.Select(band => new SpectrumDataWrapper(band)).ToArray();
            TmpPoints = new List<SpectrumPoint>[SpectrumData.Length];
            for (int i = 0; i < SpectrumData.Length; i++)
            {
                TmpPoints[i] = new List<SpectrumPoint>();
                SpectrumData[i].MinFreqRaw = spectrumParams.MinFreq[i];
                if (spectrumParams.FreqSteps != null && spectrumParams.FreqSteps.Length > i)
                    SpectrumData[i].FreqStepRaw = spectrumParams.FreqSteps[i];
            }
            if (spectrumParams.Bands.Length - SpectrumData.Length == 0)
                return;
            TmpPointsToPaste = new Dictionary<string, List<SpectrumPoint>>();
            for (int i = SpectrumData.Length; i < spectrumParams.Bands.Length; i++)
            {
                var band = spectrumParams.Bands[i];
                if (!TmpPointsToPaste.Keys.Contains(band))
                    TmpPointsToPaste.Add(band, new List<SpectrumPoint>());
            }
        }

        internal void InitBands(int lastNum)
        {
            for (int i = 0; i < SpectrumData.Length; i++)
            {
                SpectrumData[i].MinFreqRaw = _spectrumParams.MinFreq[i];
                SpectrumData[i].LastNum = lastNum;
                if (_spectrumParams.FreqSteps != null && _spectrumParams.FreqSteps.Length > i)
                    SpectrumData[i].FreqStepRaw = _spectrumParams.FreqSteps[i];
            }
            // Only bands with a paste list get twice the span, which leaves room for their own
            // points and for the pasted ones numbered from lastNum up.
            if (SpectrumData.Length >= _spectrumParams.Bands.Length)
                return;
            foreach (var specData in TmpPointsToPaste.Keys.SelectMany(band => SpectrumData.Where(spectrumDataWrapper => spectrumDataWrapper.Band == band)))
                specData.LastNum = 2*lastNum;
        }

        internal void InitBand(int lastNum, string band, int timeTag, string mode, char ant)
        {
            var specData = SpectrumData.FirstOrDefault(sp => sp.Band == band);
            if (specData != null)
            {
                specData.LastNum = lastNum;
                // A band reported with zero points is marked as not available.
                specData.NotAvailable = lastNum == 0;
                specData.SetTimeTag(timeTag, mode, ant);
            }
            // Array.IndexOf returns -1 for an unknown band, which makes AddBandPointsDyn ignore
            // input until the next InitBand.
            _curInd = Array.IndexOf(SpectrumBands, band);
        }

        internal void SetFreqStep(string band, SpectrumParams specParam)
        {
            // The step stays NaN when there is no band table or when the band or its step is
            // missing; only BandsFreqs[0] is consulted.
            double freqStep = Double.NaN;
            if (specParam.BandsFreqs.Length > 0)
            {
                int ind = Array.IndexOf(specParam.BandsFreqs[0].Bands, band);
                if (ind >= 0 && specParam.BandsFreqs[0].FreqSteps.Length > ind)
                    freqStep = specParam.BandsFreqs[0].FreqSteps[ind];
            }
            var specData = SpectrumData.FirstOrDefault(sp => sp.Band == band);
            if (specData != null)
            {
                specData.FreqStepRaw = freqStep;
            }
        }

        internal void AddPointsDyn(SpectrumValue[] value, int lastNum)
        {
            if (value == null || value.Count() == 0)
                return;
            // Point numbers index the band-0 sequence made of the points already in
            // SpectrumData[0] followed by the staged ones, so num0 + TmpPoints[0].Count is the
            // number expected next.
            int num0 = SpectrumData[0].SpectrumPoints.Count;
            foreach (var val in value)
            {
                // Fills a numbering gap in every band with NaN points that carry the incoming
                // number. Example: num0 10, two staged points, val.Num 14; the loop adds points at
                // 12 and 13, then stops because 14 is not greater than 14.
                while (val != null && val.Num > num0 + TmpPoints[0].Count)
                {
                    for (int i = 0; i < SpectrumData.Length; i++)
                    {
                        TmpPoints[i].Add(new SpectrumPoint
                        {
                            Number = val.Num,
                            Spec = Double.NaN,
                            AgcMin = Double.NaN,
                            AgcMax = Double.NaN
                        });
                    }
                }

                for (int i = 0; i < SpectrumData.Length; i++)
                {
                    // Spect, MinAgc and MaxAgc are indexed by band position; an empty AGC array
                    // gives NaN.
                    if (val != null)
                        TmpPoints[i].Add(new SpectrumPoint
                        {
                            Number = val.Num,
                            Spec = val.Spect[i],
                            AgcMin = val.MinAgc.Length > 0 ? val.MinAgc[i] : Double.NaN,
                            AgcMax = val.MaxAgc.Length > 0 ? val.MaxAgc[i] : Double.NaN
                        });
                }
                // Values past the distinct bands go, one by one, to the paste lists with their
                // number raised by lastNum. For example, with lastNum 100, a value numbered 5 is
                // pasted as 105, inside the doubled LastNum that InitBands sets.
                if (SpectrumData.Length < _spectrumParams.Bands.Length && val != null)
                {
                    var i0 = SpectrumData.Length;
                    foreach (var bandPoints in TmpPointsToPaste)
                    {
                        bandPoints.Value.Add(
                            new SpectrumPoint
                            {
                                Number = val.Num + lastNum,
                                Spec = val.Spect[i0],
                                AgcMin = val.MinAgc.Length > 0 ? val.MinAgc[i0] : Double.NaN,
                                AgcMax = val.MaxAgc.Length > 0 ? val.MaxAgc[i0] : Double.NaN
                            });
                        i0++;
                    }
                }
            }
        }

        internal void AddBandPointsDyn(SpectrumValue[] value)
        {
            if (value == null || value.Count() == 0)
                return;
            // Needs a band selected by InitBand that still has a staging list.
            if (_curInd == -1 || TmpPoints.Length < _curInd + 1)
                return;
            foreach (var val in value)
            {
                if (val != null)
                {
                    // Only element 0 of each array is read, because a single-band sample carries
                    // one value. An exception while building a point, for example from an empty
                    // Spect array, drops only that point.
                    try
                    {
                        TmpPoints[_curInd].Add(new SpectrumPoint
                        {
                            Number = val.Num,
                            Spec = val.Spect[0],
                            AgcMin = val.MinAgc.Length > 0 ? val.MinAgc[0] : Double.NaN,
                            AgcMax = val.MaxAgc != null && val.MaxAgc.Length > 0 ? val.MaxAgc[0] : Double.NaN
                        });
                    }
                    catch (Exception ){}
                }
            }
        }
    }
}
