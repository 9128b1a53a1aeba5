using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// What the spectra view model tells a plot view: harmonic markers, which traces show, the Y
    /// axis limits and the selected band.
    /// </summary>
    public interface ISpectrumPlotControl
    {
        void AddHarmonic(DoubleOption harmonic);

        void InitHarmonics(DoubleOption[] harmonics);

        void ShowAgc(bool visibility);

        void ShowFilt(bool visibility);

        void ShowAjm(bool visibility);

        void ShowMid(bool visibility);

        void ShowHarm(bool visibility);

        void FixYAxis(bool fix, int min, int max);

        void SelectBand(string band);

        void UpdateBand(string band);
    }
}
