using ModemSpectraData;
using Xunit;

namespace NetViewModem.Tests.ModemSpectraDataTests
{
    public class RadioTypeTests
    {
        [Theory]
        [InlineData("36", false, RadioType.Beacon)]
        [InlineData("41", false, RadioType.Fh)]
        [InlineData("138", true, RadioType.Fh)]
        [InlineData("111", false, RadioType.Fh)]
        [InlineData("111", true, RadioType.Uhf)]
        [InlineData("unknown", false, RadioType.Uhf)]
        [InlineData("1381", false, RadioType.Uhf)]
        public void ModelCodeGivesTheRadioType(string id, bool preferUhf, RadioType expected)
        {
            Assert.Equal(expected, new ModemSpectrumParams { Id = id, PreferUhf = preferUhf }.Type);
        }
    }
}
