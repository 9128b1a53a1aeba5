using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Gnss.Greis;
using static Gnss.GreisParamUtilities;
using GnssSpectraData;
using LocalResources.Properties;
using SpectraInterfaces;

namespace Gnss
{
    /// <summary>
    /// The spectrum sweep of the receiver as the Controllers spectrum collectors run it: averaging and
    /// output settings ("/par/spectr/naver", "maver", "nout", "frqstep"), the collect mode
    /// ("/par/spectr/mode"), the band ("/par/spectr/band") and the sweep itself
    /// ("/par/spectr/start": on while it runs, off to stop).
    /// </summary>
    public partial class GnssReceiver
    {
        /// <summary>
        /// Sets the averaging count, the averaging mode (mean, max, min) and the output count;
        /// false when the receiver refused one of them or did not answer.
        /// </summary>
        public async Task<bool> SendInitSettings(int nAver, string mAver, int nOut)
        {
            var replies = await SendParamPackAsync(new IGreisCommand[]
            {
                Set("spec_naver", "/par/spectr/naver", nAver.ToString(CultureInfo.InvariantCulture)),
                Set("spec_maver", "/par/spectr/maver", mAver),
                Set("spec_nout", "/par/spectr/nout", nOut.ToString(CultureInfo.InvariantCulture))
            });
            return replies != null && replies.Length == 3 && string.IsNullOrEmpty(ErrorOf(replies));
        }

        /// <summary>
        /// Sets the frequency step of the new spectrum; false when refused.
        /// </summary>
        public async Task<bool> SendInitFreqSettings(int freqStep)
        {
            return string.IsNullOrEmpty(await SendSingleParam(Set("spec_frqstep", "/par/spectr/frqstep", freqStep.ToString(CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// Empty when the receiver has the spectrum ("/par/spectr/start" can be read), else its
        /// error text (or a timeout text).
        /// </summary>
        public async Task<string> CheckSpectrum()
        {
            var reply = await RunSingleAsync(Print("spec_start", "/par/spectr/start"));
            if (reply == null) return Resources.OperationTimeoutString;
            return reply.Ok ? string.Empty : Text(reply);
        }

        /// <summary>
        /// Starts a sweep; empty on success, else the receiver's error text.
        /// </summary>
        public Task<string> StartGnssSpec()
        {
            return SendSingleParam(Set("spec_start", "/par/spectr/start", "on"));
        }

        /// <summary>
        /// Sets the collect mode (y, on, always), then starts a sweep.
        /// </summary>
        public async Task<string> StartGnssSpec(CollectMode mode)
        {
            var result = await SendSingleParam(Set("spec_mode", "/par/spectr/mode", mode.ToString()));
            return string.IsNullOrEmpty(result) ? await StartGnssSpec() : result;
        }

        /// <summary>
        /// Selects the band (its index in "/par/spectr/bands"), then starts a sweep.
        /// </summary>
        public async Task<string> StartGnssSpec(int band)
        {
            var result = await SendSingleParam(Set("spec_band", "/par/spectr/band", band.ToString(CultureInfo.InvariantCulture)));
            return string.IsNullOrEmpty(result) ? await StartGnssSpec() : result;
        }

        /// <summary>
        /// Statistic of the last sweep (the model's SpectrumStatisticPack), one entry per item the
        /// receiver lists; empty when it gave none.
        /// </summary>
        public async Task<SpectrumStatistic[][]> GetSpectrumStatistic()
        {
            var items = RcUtils.ListParse(FirstValue(await SendParamPackAsync(SpecificModel.SpectrumStatisticPack)));
            return items.Length == 0 ? new SpectrumStatistic[0][] : new[] { items.Select(i => new SpectrumStatistic()).ToArray() };
        }

        /// <summary>
        /// Stops the sweep; false when refused.
        /// </summary>
        public async Task<bool> StopSpectrum()
        {
            return string.IsNullOrEmpty(await SendSingleParam(Set("spec_start", "/par/spectr/start", "off")));
        }
    }
}
