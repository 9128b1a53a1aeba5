using System.Threading.Tasks;
using GnssSpectraData;
using SpectraInterfaces;

namespace GnssSpectraControls
{
    /// <summary>
    /// The spectrum view a spectra view model drives (SpectraViewModelBase.SpecContol).
    /// </summary>
    public interface ISpectrumControl : IFilter
    {
        /// <summary>
        /// Number of points averaged into one plotted point.
        /// </summary>
        int NOut { get; set; }

        CollectBandMode CollectMode { set; }

        char CurAnt { set; }

        void SelectBand(string band);

        void UpdateBand(string band);

        void ShowPlots(SpectrumInfoBase receiverSpectrums);

        /// <summary>
        /// Shows the bands listed in receiverSpectrum, read from their files in folderPath.
        /// </summary>
        void ShowPlots(ReceiverSpectrumBands receiverSpectrum, string folderPath, int ant);

        Task SavePlotsAsync(string path, string header);
    }
}
