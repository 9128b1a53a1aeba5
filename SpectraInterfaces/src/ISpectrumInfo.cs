namespace SpectraInterfaces
{
    using System;

    /// <summary>
    /// An unset date or EndDate in SpectrumInfoBase holds DateTime.MinValue, the DateTime default.
    /// </summary>
    public interface ISpectrumInfo
    {
        string title { get; set; }           // название спектра, например 16-09/4
        string notes { get; set; }           // название приемника, например Sigma-2
        DateTime date { get; set; }          // начало периода
        DateTime EndDate { get; set; }       // окончание периода
    }
}
