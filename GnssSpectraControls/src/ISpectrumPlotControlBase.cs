namespace GnssSpectraControls
{
    /// <summary>
    /// Saving and clearing the plots of a spectrum view.
    /// </summary>
    public interface ISpectrumPlotControlBase
    {
        void SavePlots(string path, string header);

        void Clear();
    }
}
