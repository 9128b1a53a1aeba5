/*
 * Groups the modem spectrum arrays (all, last, mean, max) and their parameters on top of the
 * shared spectrum info base.
 */
using SpectraInterfaces;
using ModemSpectraData;
using NetInterfaces;

namespace SpectraControls
{
    public class ReceiverRadioSpectrum : SpectrumInfoBase
    {
        public ModemSpectrum[] Spectrums { get; set; } 
        public ModemSpectrum[] LastSpectrum { get; set; }
        public ModemSpectrum[] MeanSpectrum { get; set; }
        public ModemSpectrum[] MaxSpectrum { get; set; }
        public ModemSpectrumParams Settings { get; set; }

        /// <summary>
        /// Empty arrays and default settings let callers iterate or read Length before any data
        /// arrives.
        /// </summary>
        public ReceiverRadioSpectrum()
        {
            Spectrums = new ModemSpectrum[0];
            LastSpectrum = new ModemSpectrum[0];
            MeanSpectrum = new ModemSpectrum[0];
            MaxSpectrum = new ModemSpectrum[0];
            Settings = new ModemSpectrumParams();
        }
    }
}
