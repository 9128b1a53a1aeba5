using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.NetInterfacesTests
{
    public class WifiClientTests
    {
        [Fact]
        public void ClientsAreReadOnePerLine()
        {
            var reply = "{00:1A:2B:3C:4D:5E,192.168.4.2,tablet}\r\n\r\n0a-1b-2c-3d-4e-5f,192.168.4.3\r\n";
            var lines = reply.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

            var clients = WifiClient.ParseReplyToWiFiClientList(lines);

            Assert.Equal(2, clients.Count);
            Assert.Equal("00:1A:2B:3C:4D:5E", clients[0].Mac);
            Assert.Equal("192.168.4.2", clients[0].Ip);
            Assert.Equal("tablet", clients[0].Name);
            Assert.Equal("0a-1b-2c-3d-4e-5f", clients[1].Mac);
            Assert.Equal(string.Empty, clients[1].Name);
        }

        [Theory]
        [InlineData("RE002%%")]
        [InlineData("00:1A:2B:3C:4D,192.168.4.2")]
        [InlineData("   ")]
        public void LineWithoutAMacAddressIsSkipped(string line)
        {
            Assert.Empty(WifiClient.ParseReplyToWiFiClientList(new[] { line }));
        }
    }
}
