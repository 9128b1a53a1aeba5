/*
 * Declares what a spectrum display control offers: setup from ModemSpectrumParams, adding or
 * clearing live ModemSpectrum points, max and mean overlay plots with visibility toggles, access
 * to collected data and start time, and showing a loaded SpectrumInfoBase.
 */
using System;
using System.Collections.Generic;
using SpectraInterfaces;

namespace ModemSpectraData
{
    public interface IRadioSpectrumDynControl
    {
        void InitParam(ModemSpectrumParams radioParams);
        void InitDyn();
        void ClearSpectrumPoints();
        void AddSpecPoints(ModemSpectrum[] values);

        void UpdateMaxMeanPlots(IEnumerable<ModemSpectrum> maxSpectrum, IEnumerable<ModemSpectrum> meanSpectrum);
        void ShowMax(bool check);
        void ShowMean(bool check);

        IEnumerable<ModemSpectrum> SpectrumData { get; }
        DateTime StartDate { get; }

        void FileLoaded(SpectrumInfoBase receiverSpectrum);
    }
}
