using System.Linq;
using GnssSpectraControls;
using SpectraInterfaces;
using Xunit;

namespace NetViewModem.Tests.GnssSpectraControlsTests
{
    /// <summary>
    /// The block filter of the spectrum plots (SpectraViewModelBase.ApplyFilter).
    /// </summary>
    public class SpectrumFilterTests
    {
        [Fact]
        public void LastPointsMakeTheirOwnShorterBlock()
        {
            var points = Enumerable.Range(0, 5).Select(i => new SpectrumPoint { Number = i, Spec = i + 1, AgcMin = 1, AgcMax = 2 });

            var filtered = SpectrumFilter.ApplayAverage(SpectrumMode.max, 2, points).ToArray();

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 4 }, filtered.Select(p => p.Number));
            Assert.Equal(new[] { 2.0, 2, 4, 4, 5, 5 }, filtered.Select(p => p.Spec));
        }
    }
}
