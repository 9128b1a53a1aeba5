/*
 * One receiver's spectrum record, extending SpectrumInfoBase with full, last, mean and max
 * ModemSpectrum arrays plus the settings they were taken with.
 */
using SpectraInterfaces;

namespace ModemSpectraData
{
    public class ReceiverRadioSpectrum:SpectrumInfoBase
    {
        public ModemSpectrum[] Spectrums { get; set; }
        public ModemSpectrum[] LastSpectrum { get; set; }
        public ModemSpectrum[] MeanSpectrum { get; set; }
        public ModemSpectrum[] MaxSpectrum { get; set; }
        public ModemSpectrumParams Settings { get; set; }

        /// <summary>
        /// A fresh instance has empty arrays and default Settings, never nulls.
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
