using System.Threading.Tasks;
using GnssSpectraData;

namespace GnssSpectraControls
{
    /// <summary>
    /// A view with one page per band: filled from band data, then updated band by band while a
    /// spectrum is collected.
    /// </summary>
    public interface ISpectrumBandsControl
    {
        void Init(SpectrumData[] spectrumData, int nAver);

        void InitDyn(SpectrumData[] spectrumData, int nAver);

        void SetNotAvailable(string band);

        void SetNotEmpty(string band, bool notEmpty);

        void SetPath(string band, string path);

        Task SelectItemAsync(string item, string tag = "");

        Task UpdateBandAsync(string band);

        void SetMax(string band);
    }
}
