using System.Linq;
using DorvoTor;
using DorvoTor.Enums;
using Xunit;

namespace NetViewModem.Tests.DorvoTorTests
{
    public class SignalTablesTests
    {
        [Theory]
        [InlineData(SatSystemSpoofEnum.GPS, 4, Signal.L5)]
        [InlineData(SatSystemSpoofEnum.GLCDMA, 0, Signal.L1PD)]
        [InlineData(SatSystemSpoofEnum.NavIC, 0, Signal.S)]
        [InlineData(SatSystemSpoofEnum.GPS, 6, Signal.None)]
        [InlineData(SatSystemSpoofEnum.None, 0, Signal.None)]
        public void DefaultSlotSignal(SatSystemSpoofEnum system, int slot, Signal expected)
        {
            Assert.Equal(expected, SysSignalUtils.GetDefaultSlotSignal(system, slot));
        }

        [Fact]
        public void SatSystemAliasesKeepTheOriginalNames()
        {
            var aliases = new[] { SatSystem.NAVSTAR, SatSystem.GLONASS, SatSystem.GALILEO, SatSystem.BEIDOU, SatSystem.L_BAND };

            Assert.Equal(new[] { SatSystem.GPS, SatSystem.GLO, SatSystem.GAL, SatSystem.BDS, SatSystem.LBAND }, aliases);
            Assert.Equal(new[] { "GPS", "GLO", "GAL", "BDS", "LBAND" }, aliases.Select(s => s.ToString()));
        }

        [Theory]
        [InlineData("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47", true)]
        [InlineData("$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*48", false)]
        public void NmeaChecksum(string sentence, bool valid)
        {
            Assert.Equal(valid, NmeaMessage.ValidateNmeaText(sentence));
        }
    }
}
