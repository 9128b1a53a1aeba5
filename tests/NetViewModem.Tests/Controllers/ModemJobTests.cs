using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using Communication.Transport;
using Controllers;
using Controllers.Connections;
using Controllers.Modem;
using Controllers.Receiver;
using Controllers.Terminal;
using ModemStandIn;
using NetViewModem.Tests.GnssTests;
using NetInterfaces;
using ReceiverStandIn;
using Xunit;
using static NetViewModem.Tests.ControllersTests.ConnectionTests;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// Reconnecting a channel, the board's protocol, the modem page's pairing and route and
    /// a lone ACK, through CommunicationViewModel and the modem view model against
    /// the modem and receiver stand-ins.
    /// </summary>
    public class ModemJobTests : IDisposable
    {
        private readonly UiThread _ui = new UiThread();
        private readonly RadioModem _radio = new RadioModem();

        public ModemJobTests()
        {
            _radio.Start(0);
        }

        public void Dispose()
        {
            _radio.Stop();
            _ui.Dispose();
        }

        /// <summary>
        /// A channel of its own for the address, as the board's TCP Connect makes it.
        /// </summary>
        private static IConnectionChannel NewChannel(int port)
        {
            return new ConnectionChannel(new TcpPort {Address = "127.0.0.1", Port = port.ToString(), LogicalPort = string.Empty, Password = string.Empty});
        }

        private static Task<ModemModel> Opened(IConnectionChannel channel)
        {
            return WaitFor(() => channel.State.State == NetInterfaces.ConnectionState.Connected && channel.Session is ModemModel m && m.IsOpened ? m : null);
        }

        /// <summary>
        /// The channel connects again after its session ends; after two route changes on the modem
        /// page, the next connection shows the modem configured, not the first change replayed.
        /// </summary>
        [Fact]
        public async Task ReconnectAfterTwoRouteChangesShowsTheModemConfigured()
        {
            var main = Main(ConnectionProtocolType.Modem);
            var channel = TcpChannel(main, _radio.Port);
            for (var i = 0; i < 3; i++)
            {
                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                await Opened(channel);
                var modem = (ModemViewModel) main.CurrentDevice;
                if (i == 2)
                    Assert.Equal(ModemState.Configured, modem.State);
                else
                {
                    modem.ExpectedDataInteface = i == 0 ? DataInterface.Usb : DataInterface.Uart;
                    Assert.Equal(OperationResult.Sucsess, await modem.SetModemRoute());
                    Assert.Equal(modem.ExpectedDataInteface, modem.DataInterface);
                    Assert.Equal(i == 0 ? "USB" : "UART", _radio.Setting("PORTDATA", true));
                }
                await channel.CloseAsync();
                await Finished(connecting);
                Assert.Equal(NetInterfaces.ConnectionState.Disconnected, channel.State.State);
            }
        }

        [Fact]
        public async Task ConnectButtonProtocolIsTheBoardsFirstAndIsUsed()
        {
            var standIn = new Receiver();
            standIn.Start(0);
            try
            {
                var protocols = new List<ConnectionProtocolType> {ConnectionProtocolType.GNSS, ConnectionProtocolType.Modem, ConnectionProtocolType.Direct};
                var main = new MainViewModel(new CommunicationViewModel(protocols, new List<ConnectionChannelType> {ConnectionChannelType.TCP}));
                var communication = main.CommunicationViewModel;
                communication.CurrentProtocol = ConnectionProtocolType.Modem;
                communication.CurrentProtocol = ConnectionProtocolType.Auto;
                Assert.Equal(ConnectionProtocolType.GNSS, communication.CurrentProtocol);

                var channel = TcpChannel(main, standIn.Port);
                var connecting = _ui.Run(() => communication.ConnectAsync(channel));
                await WaitFor(() => main.Devices.OfType<IGnssViewModel>().FirstOrDefault());
                await WaitFor(() => channel.Session);
                Assert.Equal(ConnectionProtocolType.GNSS, channel.State.Protocol);
                Assert.Empty(main.Devices.OfType<TerminalViewModel>());
                await channel.CloseAsync();
                await Finished(connecting);
            }
            finally
            {
                standIn.Stop();
            }
        }

        /// <summary>
        /// The modem page: the Paired box pairs the modem with the chosen receiver, then unpairs
        /// it.
        /// </summary>
        [Fact]
        public async Task ModemPairsWithReceiverAndUnpairs()
        {
            var standIn = new Receiver();
            await OnModemPage(standIn, async (gnss, modem) =>
            {
                await modem.CheckPaired();
                Assert.Equal(ModemState.Paired, modem.State);
                Assert.True(modem.BltModeOn);
                Assert.Equal("0007801A2B3C", modem.DestAddr);
                Assert.Equal("/dev/blt/a", modem.PairedBlt);
                Assert.True(standIn.TryGet("/par/dev/blt/a/addr", out var held));
                Assert.Equal("001122334455", held);
                Assert.True(await gnss.CheckPairedModem(modem));
                Assert.Equal("1234", _radio.Setting("BTPIN", true));
                Assert.True(_radio.CommandMode);

                await modem.CheckPaired();
                Assert.Equal(ModemState.Unpaired, modem.State);
                Assert.False(modem.BltModeOn);
                Assert.Equal(string.Empty, modem.PairedBlt);
                Assert.Equal("OFF", _radio.Setting("MASTER", true));
                Assert.False(await gnss.Modems.CheckBltAsync("001122334455"));
            });
        }

        /// <summary>
        /// A pairing step the modem refuses (the receiver's PIN is too long for it) ends the
        /// pairing in Error, nothing is saved, and the receiver's port gets back its address.
        /// </summary>
        [Fact]
        public async Task RefusedPairingRestoresTheReceiverPort()
        {
            var standIn = StandInLink.NewStandIn("ro /par/blt/pin 12345", "/par/dev/blt/a/addr 00:07:80:00:00:01");
            await OnModemPage(standIn, async (gnss, modem) =>
            {
                await modem.CheckPaired();
                Assert.Equal(ModemState.Error, modem.State);
                Assert.Contains("AT+BTPIN=12345", _radio.Commands);
                Assert.DoesNotContain("AT+SAVE", _radio.Commands);
                Assert.Contains(standIn.Commands, c => c.Contains("001122334455"));
                Assert.True(standIn.TryGet("/par/dev/blt/a/addr", out var held));
                Assert.Equal("00:07:80:00:00:01", held);
            });
        }

        /// <summary>
        /// Connects the receiver stand-in, then the modem, as the board does; runs the job with
        /// the receiver chosen in the modem page's Paired box, then closes both channels.
        /// </summary>
        private async Task OnModemPage(Receiver standIn, Func<IGnssViewModel, ModemViewModel, Task> job)
        {
            standIn.Start(0);
            try
            {
                var main = new MainViewModel(new CommunicationViewModel(
                    new List<ConnectionProtocolType> {ConnectionProtocolType.GNSS, ConnectionProtocolType.Modem},
                    new List<ConnectionChannelType> {ConnectionChannelType.TCP}));
                var communication = main.CommunicationViewModel;
                var receiverChannel = TcpChannel(main, standIn.Port);
                var receiverConnecting = _ui.Run(() => communication.ConnectAsync(receiverChannel));
                var gnss = await WaitFor(() => main.Devices.OfType<IGnssViewModel>().FirstOrDefault());
                await WaitFor(() => receiverChannel.Session);

                communication.CurrentProtocol = ConnectionProtocolType.Modem;
                var modemChannel = NewChannel(_radio.Port);
                var modemConnecting = _ui.Run(() => communication.ConnectAsync(modemChannel));
                await Opened(modemChannel);
                var modem = main.Devices.OfType<ModemViewModel>().Single(m => m.Inited);
                Assert.Contains(gnss, modem.Devices);
                modem.Paired = gnss;

                await job(gnss, modem);

                await modemChannel.CloseAsync();
                await receiverChannel.CloseAsync();
                await Finished(modemConnecting);
                await Finished(receiverConnecting);
            }
            finally
            {
                standIn.Stop();
            }
        }

        [Fact]
        public async Task TerminalKeepsShowingTextAfterALoneAck()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var main = Main(ConnectionProtocolType.Direct);
                var channel = TcpChannel(main, ((IPEndPoint) listener.LocalEndpoint).Port);
                var accepting = listener.AcceptTcpClientAsync();
                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var terminal = await WaitFor(() => main.Devices.OfType<TerminalViewModel>().FirstOrDefault());
                using (var client = await accepting)
                {
                    var received = new List<string>();
                    terminal.Session.PropertyChanged += (s, e) =>
                    {
                        lock (received) received.Add(terminal.Session.Data);
                    };
                    var stream = client.GetStream();
                    stream.WriteByte(0x06);
                    stream.Flush();
                    Thread.Sleep(300);
                    var text = Encoding.ASCII.GetBytes("RE002 OK\r\n");
                    stream.Write(text, 0, text.Length);

                    await WaitFor(() => { lock (received) return received.Count > 0 ? received : null; });
                    Assert.Equal(new[] {"RE002 OK\r\n"}, received);
                    await channel.CloseAsync();
                    await Finished(connecting);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
