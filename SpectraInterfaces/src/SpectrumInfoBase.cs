namespace SpectraInterfaces
{
    using System;

    /// <summary>
    /// This is a plain settable implementation that does not check whether EndDate follows date.
    /// </summary>
    public class SpectrumInfoBase : ISpectrumInfo
    {
        public string title { get; set; }           // название спектра, например 16-09/4
        public string notes { get; set; }           // название приемника, например Sigma-2
        public DateTime date { get; set; }          // начало периода
        public DateTime EndDate { get; set; }       // окончание периода
    }
}
