namespace GnssSpectraControls
{
    /// <summary>
    /// One marker of a harmonic: Freq is the harmonic's base frequency and MultiplyFreq the
    /// multiple of it that the marker stands at (both in MHz).
    /// </summary>
    public class Harmonic
    {
        public double Freq { get; set; }

        public double MultiplyFreq { get; set; }
    }
}
