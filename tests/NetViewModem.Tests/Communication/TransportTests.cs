using System;
using System.Text;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication;
using Communication.Transport;
using Xunit;

namespace NetViewModem.Tests.CommunicationTests
{
    public class TransportTests
    {
        [Fact]
        public async Task TcpSessionLogsInAndCarriesBytesBothWays()
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync("c"))
            {
                var consumer = new BufferBlock<byte[]>();
                session.LinkConsumer(consumer);

                session.Login();
                Assert.Equal("c\n", Encoding.ASCII.GetString(peer.Read(2)));

                peer.Write(Encoding.ASCII.GetBytes("RE002%%\n"));
                var received = await consumer.ReceiveAsync(TimeSpan.FromSeconds(10));
                Assert.Equal("RE002%%\n", Encoding.ASCII.GetString(received));

                session.Send("%id%print,/par/rcv/id\n");
                Assert.Equal("%id%print,/par/rcv/id\n", Encoding.ASCII.GetString(peer.Read(22)));

                Assert.True(session.IsTcp);
                session.Close();
                Assert.Same(consumer.Completion, await Task.WhenAny(consumer.Completion, Task.Delay(10000)));
                Assert.False(session.IsOpened);
            }
        }

        [Theory]
        [InlineData("SER", typeof(SerialTransport))]
        [InlineData("TCP", typeof(TcpTransport))]
        [InlineData("TLS", typeof(TcpSslTransport))]
        public void FactoryMakesTransportForSavedSettings(string channel, Type expected)
        {
            IChannelInfo info;
            if (channel == "SER")
            {
                info = SerialProperties.ParseProperty(new SerConnectionSet().Properties);
            }
            else
            {
                var settings = new TcpConnectionSet().Properties;
                settings[Constants.AddressProperty] = "127.0.0.1";
                settings[Constants.PortProperty] = "8002";
                settings[Constants.SslProperty] = (channel == "TLS").ToString();
                info = TcpProperties.ParseProperty(settings);
            }

            using (var transport = TransportFactory.CreateTransport(info))
            {
                Assert.IsType(expected, transport);
                Assert.False(transport.IsOpen);
            }
        }

        [Fact]
        public void CopiedSettingsKeepTheirChannel()
        {
            var tcp = new TcpConnectionSet {Name = "base"};
            tcp.Properties[Constants.AddressProperty] = "127.0.0.1";
            tcp.Properties[Constants.PortProperty] = "8002";

            var copy = (ConnectionSet) tcp.CopySettings();

            Assert.IsType<TcpConnectionSet>(copy);
            Assert.Equal("TCP 127.0.0.1 8002", copy.ToString());
            Assert.Equal("base", copy.Name);
        }
    }
}
