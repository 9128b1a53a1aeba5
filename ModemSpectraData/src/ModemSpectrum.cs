/*
 * One spectrum sample, an integer frequency with its integer amplitude.
 */
using SpectraInterfaces;

namespace ModemSpectraData
{
    public class ModemSpectrum : ISpectrumValue
    {
        public int CurFrq { get; set; }
        public int CurAmp { get; set; }
    }
}
