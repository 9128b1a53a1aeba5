/*
 * Narrows the receiver info exposed by ReceiverSpectrum to the concrete ReceiverSpectrumInfo,
 * starting from default settings.
 */
using GnssSpectraData;
using NetInterfaces;
using SpectraInterfaces;

namespace SpectraControls
{
    public class ReceiverSpectrumFull : ReceiverSpectrum
    {
        private ReceiverSpectrumInfo _receiver_info = new ReceiverSpectrumInfo(new RcSettings());
        /// <summary>
        /// Assigning any other IReceiverSpectrumInfo type stores null.
        /// </summary>
        public override IReceiverSpectrumInfo receiver_info { get { return _receiver_info; } set { _receiver_info = value as ReceiverSpectrumInfo; } }
    }
}
