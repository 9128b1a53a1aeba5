using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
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
using Controllers.GnssModem;
using Controllers.Modem;
using Controllers.Processors;
using Controllers.Receiver;
using Controllers.Terminal;
using NetInterfaces;
using ReceiverStandIn;
using Xunit;
using Constants = Communication.Constants;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// Connecting through CommunicationViewModel.ConnectAsync as the main window does (one TCP
    /// channel, no WMI), against the receiver stand-in or a small loopback modem/terminal peer.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly UiThread _ui = new UiThread();

        public void Dispose()
        {
            _ui.Dispose();
        }

        internal static MainViewModel Main(ConnectionProtocolType protocol)
        {
            var communication = new CommunicationViewModel(
                new List<ConnectionProtocolType> {protocol},
                new List<ConnectionChannelType> {ConnectionChannelType.TCP});
            return new MainViewModel(communication);
        }

        /// <summary>
        /// The blank TCP channel the view model lists, pointed at a local port.
        /// </summary>
        internal static IConnectionChannel TcpChannel(MainViewModel main, int port)
        {
            var channel = main.CommunicationViewModel.Ports.Single();
            var tcp = (TcpPort) channel.Port;
            tcp.Address = "127.0.0.1";
            tcp.Port = port.ToString();
            tcp.LogicalPort = string.Empty;
            tcp.Password = string.Empty;
            return channel;
        }

        internal static async Task<T> WaitFor<T>(Func<T> probe) where T : class
        {
            var end = DateTime.UtcNow + Wait;
            while (DateTime.UtcNow < end)
            {
                var value = probe();
                if (value != null)
                    return value;
                await Task.Delay(50);
            }
            throw new TimeoutException();
        }

        internal static async Task Finished(Task task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Wait)));
            await task;
        }

        [Fact]
        public async Task GnssChannelConnectsAndAddsTheReceiverView()
        {
            var standIn = new Receiver();
            standIn.Start(0);
            try
            {
                var main = Main(ConnectionProtocolType.GNSS);
                var channel = TcpChannel(main, standIn.Port);

                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var gnss = await WaitFor(() => main.Devices.OfType<IGnssViewModel>().FirstOrDefault());
                await WaitFor(() => channel.Session);

                Assert.Equal("A1B2C3D4E5F6", gnss.Id);
                Assert.Same(gnss, main.CurrentDevice);
                Assert.Equal(NetInterfaces.ConnectionState.Connected, channel.State.State);
                Assert.Equal(ConnectionProtocolType.GNSS, channel.State.Protocol);
                Assert.Equal("A1B2C3D4E5F6", channel.Port.GnssId);
                Assert.Equal("TRIUMPH2", channel.Port.GnssModel);

                // Closed by the user: the connection ends and is not restored.
                await channel.CloseAsync();
                await Finished(connecting);
                Assert.False(channel.IsRestorable);
            }
            finally
            {
                standIn.Stop();
            }
        }

        /// <summary>
        /// A restorable TCP channel whose device answers but is no receiver gives up at once,
        /// instead of retrying with growing delays.
        /// </summary>
        [Fact]
        public async Task ReceiverNotFoundStopsTcpRetries()
        {
            var standIn = new Receiver {Silent = true};
            standIn.Start(0);
            try
            {
                var main = Main(ConnectionProtocolType.GNSS);
                var device = new DeviceRecorder("A1B2C3D4E5F6");
                main.Devices.Add(device);
                var channel = TcpChannel(main, standIn.Port);
                channel.Port.GnssId = device.Id;
                channel.IsRestorable = true;

                await Finished(_ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel)));

                Assert.True(channel.State.Error);
                Assert.Equal(LocalResources.Properties.Resources.ReceiverNotFoundString, channel.State.Message);
                Assert.Equal(channel.RestoreParams.Attempts, channel.RestoreParams.Count);
                Assert.Equal(new[] {channel.State.Message}, device.Faults);
                Assert.Equal(0, device.Retries);
                Assert.Empty(main.Devices.OfType<IGnssViewModel>());
            }
            finally
            {
                standIn.Stop();
            }
        }

        [Fact]
        public async Task ModemConnectsAndReadsItsDetails()
        {
            using (var peer = new ModemPeer())
            {
                var main = Main(ConnectionProtocolType.Modem);
                var channel = TcpChannel(main, peer.Port);

                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var modem = await WaitFor(() => main.Devices.OfType<ModemViewModel>().FirstOrDefault(m => m.Inited));
                await WaitFor(() => channel.Session);

                Assert.Equal(new[] {"+++", "AT+INFO", "AT+DSTADDR?", "AT+PORTDATA?"}, peer.Commands);
                Assert.Equal("AW-6", modem.CustomName);
                Assert.Equal("00:11:22:33:44:55", modem.OwnAddress);
                Assert.Equal(DataInterface.Uart, modem.DataInterface);
                Assert.False(modem.BltModeOn);
                Assert.Same(modem, main.CurrentDevice);
                Assert.Equal(NetInterfaces.ConnectionState.Connected, channel.State.State);
                Assert.Equal(ConnectionProtocolType.Modem, channel.State.Protocol);

                await channel.CloseAsync();
                await Finished(connecting);
                Assert.False(modem.Connected);
                Assert.False(channel.IsModemRestorable);
            }
        }

        [Fact]
        public async Task SilentDeviceIsNoModem()
        {
            var standIn = new Receiver {Silent = true};
            standIn.Start(0);
            try
            {
                var main = Main(ConnectionProtocolType.Modem);
                var channel = TcpChannel(main, standIn.Port);

                await Finished(_ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel)));

                Assert.True(channel.State.Error);
                Assert.Equal(LocalResources.Properties.Resources.ModemNotDetectedString, channel.State.Message);
                Assert.Empty(main.Devices);
            }
            finally
            {
                standIn.Stop();
            }
        }

        [Fact]
        public async Task TerminalCarriesTextBothWaysAndLogsIt()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var log = Path.GetTempFileName();
            try
            {
                var main = Main(ConnectionProtocolType.Direct);
                var channel = TcpChannel(main, ((IPEndPoint) listener.LocalEndpoint).Port);
                var accepting = listener.AcceptTcpClientAsync();

                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var terminal = await WaitFor(() => main.Devices.OfType<TerminalViewModel>().FirstOrDefault());
                using (var client = await accepting)
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    var received = new List<string>();
                    terminal.Session.PropertyChanged += (s, e) =>
                    {
                        lock (received) received.Add(terminal.Session.Data);
                    };
                    terminal.StartLogging(log);

                    terminal.Send("print,/par/rcv/id\r\n");
                    var buffer = new byte[64];
                    var text = string.Empty;
                    while (!text.EndsWith("\r\n"))
                        text += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    Assert.Equal("print,/par/rcv/id\r\n", text);

                    var reply = Encoding.ASCII.GetBytes("RE00D A1B2C3D4E5F6\r\n");
                    stream.Write(reply, 0, reply.Length);
                    await WaitFor(() => { lock (received) return received.Count > 0 ? received : null; });
                    Assert.Equal(new[] {"RE00D A1B2C3D4E5F6\r\n"}, received);
                    Assert.Equal(NetInterfaces.ConnectionState.Connected, channel.State.State);
                    Assert.Equal(ConnectionProtocolType.Direct, channel.State.Protocol);

                    await channel.CloseAsync();
                    await Finished(connecting);
                }
                Assert.False(terminal.IsLogging);
                Assert.Equal("RE00D A1B2C3D4E5F6\r\n", File.ReadAllText(log));
            }
            finally
            {
                listener.Stop();
                File.Delete(log);
            }
        }

        /// <summary>
        /// The receiver side is a recorder; the modem side is the peer over a modem session made as
        /// ModemConnectStrategy makes it.
        /// </summary>
        [Fact]
        public async Task PairingStepsThroughTheModemCommands()
        {
            using (var peer = new ModemPeer())
            {
                var model = await OpenModem(peer);
                var receiver = new ReceiverModemRecorder();
                var processor = new PairProcessor(receiver, model.Session, 'a');
                var statuses = new StatusRecorder();
                processor.Subscribe(statuses);

                Assert.True(await processor.Pair());

                Assert.Equal(new[]
                {
                    "AT+EXIT", "+++", "AT+BT=OFF", "AT+DPORTDATA=ARX,ON", "AT+DPORTDATA=ATX,ON", "AT+BTPIN=1234",
                    "AT+MASTER=ON", "AT+DSTADDR=0007801A2B3C", "AT+BTPAIR=YES", "AT+BT=ON", "AT+SAVE", "AT+EXIT"
                }, peer.Commands.Skip(4));
                Assert.Equal(PairingState.Completed, processor.State);
                // The receiver's channel is pointed at the modem's own address, colons removed.
                Assert.Equal(new[] {"a 001122334455"}, receiver.AddressesSent);
                Assert.Equal("001122334455", receiver.Checked.Single());
                Assert.False(receiver.PairingWaiting.IsWaiting);
                // One notice per step before its command is chosen, then the check and the end.
                var steps = statuses.Statuses.Where(s => !s.IsChecking).ToList();
                Assert.Equal(9, steps.Count);
                Assert.Equal(PairingState.None, steps[0].ModemState);
                Assert.All(steps.Skip(1), s => Assert.Equal(PairingState.Configuring, s.ModemState));
                Assert.Equal(ModemCommands.BtOn, steps.Last().Command);
                Assert.True(statuses.Statuses.Last().IsChecking);
                Assert.True(statuses.Completed);
                model.Dispose();
            }
        }

        /// <summary>
        /// A refused step ends the chain in Error, and the receiver's channel gets back the address
        /// it had before.
        /// </summary>
        [Fact]
        public async Task RefusedPairingStepRestoresTheReceiverChannel()
        {
            using (var peer = new ModemPeer {Refuse = "AT+MASTER=ON"})
            {
                var model = await OpenModem(peer);
                var receiver = new ReceiverModemRecorder();
                var processor = new PairProcessor(receiver, model.Session, 'a');

                Assert.False(await processor.Pair());

                Assert.Equal(PairingState.Error, processor.State);
                Assert.Equal(new[] {"a 001122334455", "a 00:07:80:00:00:01"}, receiver.AddressesSent);
                Assert.DoesNotContain("AT+SAVE", peer.Commands);
                Assert.Empty(receiver.Checked);
                model.Dispose();
            }
        }

        private static async Task<ModemModel> OpenModem(ModemPeer peer)
        {
            var settings = new TcpConnectionSet().Properties;
            settings[Constants.AddressProperty] = "127.0.0.1";
            settings[Constants.PortProperty] = peer.Port.ToString();
            var transport = TransportFactory.CreateTransport(ConnectionUtils.ParseSettings(new TcpConnectionSet {Properties = settings}));
            Assert.True(await transport.OpenAsync(), transport.Error);
            var model = new ModemModel(transport);
            model.StartAsync();
            Assert.True(await model.OpenSession());
            return model;
        }

        /// <summary>
        /// Stands in for the WPF UI thread: the connect strategies schedule their registration on
        /// TaskScheduler.FromCurrentSynchronizationContext(), so ConnectAsync is started here.
        /// </summary>
        internal sealed class UiThread : SynchronizationContext, IDisposable
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public UiThread()
            {
                new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var action in _queue.GetConsumingEnumerable())
                        action();
                }) {IsBackground = true}.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            public Task Run(Func<Task> action)
            {
                var done = new TaskCompletionSource<bool>();
                Post(async _ =>
                {
                    try
                    {
                        await action();
                        done.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        done.SetException(ex);
                    }
                }, null);
                return done.Task;
            }

            public void Dispose() => _queue.CompleteAdding();
        }

        /// <summary>
        /// An AW radio modem on a loopback port: answers the AT commands ModemCommander sends and
        /// keeps the destination address it is given.
        /// </summary>
        private sealed class ModemPeer : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<string> _commands = new List<string>();
            private string _destAddr = Communication.Radio.Constants.EmptyAddr;

            public ModemPeer()
            {
                _listener.Start();
                new Thread(Serve) {IsBackground = true}.Start();
            }

            public int Port => ((IPEndPoint) _listener.LocalEndpoint).Port;

            /// <summary>
            /// A command answered with ERROR.
            /// </summary>
            public string Refuse { get; set; }

            public string[] Commands
            {
                get { lock (_commands) return _commands.ToArray(); }
            }

            private void Serve()
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var text = string.Empty;
                        var buffer = new byte[256];
                        int read;
                        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            text += Encoding.ASCII.GetString(buffer, 0, read);
                            while (true)
                            {
                                string command;
                                if (text.StartsWith("+++"))
                                    command = "+++";
                                else if (text.Contains("\r\n"))
                                    command = text.Substring(0, text.IndexOf("\r\n"));
                                else
                                    break;
                                text = text.Substring(command == "+++" ? 3 : command.Length + 2);
                                lock (_commands) _commands.Add(command);
                                var answer = Encoding.ASCII.GetBytes(Answer(command));
                                stream.Write(answer, 0, answer.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Listener stopped or link closed.
                }
            }

            private string Answer(string command)
            {
                if (command == Refuse)
                    return "ERROR\r\n";
                switch (command)
                {
                    case "AT+INFO": return "+INFO AW-6\r\nBT ADDR 00:11:22:33:44:55\r\nOK\r\n";
                    case "AT+DSTADDR?": return "+DSTADDR " + _destAddr + "\r\nOK\r\n";
                    case "AT+PORTDATA?": return "+PORTDATA UART\r\nOK\r\n";
                    case "AT+BT=ON": return "DONE\r\n";
                }
                if (command.StartsWith("AT+DSTADDR="))
                    _destAddr = command.Substring("AT+DSTADDR=".Length);
                return "OK\r\n";
            }

            public void Dispose()
            {
                _listener.Stop();
            }
        }

        /// <summary>
        /// A device already in the list that the restore rule reports to.
        /// </summary>
        private sealed class DeviceRecorder : IDeviceViewModel
        {
            public DeviceRecorder(string id)
            {
                Id = id;
            }

            public List<string> Faults { get; } = new List<string>();

            public int Retries { get; private set; }

            public string Id { get; }

            public void TryRestoreConnection(string info) => Retries++;

            public void FaultRestoreConnection(string message) => Faults.Add(message);

            public void WaitRestoreConnection(int delay, string info) => Retries++;

            public void RemoveViewModel() => throw new NotSupportedException();
            public void Disconnect() => throw new NotSupportedException();
            public Task DisconnectAsync() => throw new NotSupportedException();
            public void Finish() => throw new NotSupportedException();
            public string ChannelInfo => string.Empty;
            public bool Connected => false;
            public ConnectionProtocolType Protocol => ConnectionProtocolType.GNSS;
            public string CustomName { get; set; }
            public void Restore() => throw new NotSupportedException();
            public bool CanClose => true;
        }

        /// <summary>
        /// The receiver side of pairing: its Bluetooth address and PIN, and the addresses and checks
        /// asked of it.
        /// </summary>
        private sealed class ReceiverModemRecorder : IGnssModem
        {
            public List<string> AddressesSent { get; } = new List<string>();

            public List<string> Checked { get; } = new List<string>();

            public PairingWaiting PairingWaiting { get; set; }

            public Task<string> GetChanAddrAsync(char bltPort) => Task.FromResult("00:07:80:00:00:01");

            public Task<string[]> GetBltAddrAndPinAsync() => Task.FromResult(new[] {"00:07:80:1A:2B:3C", "1234"});

            public Task<bool> OwnAddressSendAsync(char bltPort, string ownAddr)
            {
                AddressesSent.Add(bltPort + " " + ownAddr);
                return Task.FromResult(true);
            }

            public Task<bool> CheckBltAsync(string ownAddr)
            {
                Checked.Add(ownAddr);
                return Task.FromResult(AddressesSent.Last() == "a " + ownAddr);
            }

            public Task<bool> CheckBltOffAsync(char bltPort) => throw new NotSupportedException();
            public char PairDriver => throw new NotSupportedException();
            public char DcDriver => throw new NotSupportedException();
            public char SpecDriver => throw new NotSupportedException();
            public char InternalDriver { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public ModemDriverState PairDriverState => throw new NotSupportedException();
            public ModemDriverState DcDriverState => throw new NotSupportedException();
            public ModemDriverState SpecDriverState => throw new NotSupportedException();
            public ModemDriverState InternalDriverState => throw new NotSupportedException();
            public bool BltMode => throw new NotSupportedException();
            public bool IsPaired => throw new NotSupportedException();
            public IEnumerable<BltPortState> BltPorts { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public string Out { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public bool IsInternalModemReady => throw new NotSupportedException();
            public bool IsInternalModemOff => throw new NotSupportedException();
            public Task<bool> ModemModeStoreAsync(char driver, string port) => throw new NotSupportedException();
            public Task<bool> ModemModeOffAsync(char driver) => throw new NotSupportedException();
            public Task ModemModeRestoreAsync() => throw new NotSupportedException();
            public Task<string[]> GetModemPortModeStateAsync(char driver) => throw new NotSupportedException();
            public Task<bool> RefreshPairPortAndStateAsync() => throw new NotSupportedException();
            public Task<bool> RefreshInternalPortAndStateAsync() => throw new NotSupportedException();
            public Task<bool> RefreshDcPortAndStateAsync() => throw new NotSupportedException();
            public Task<bool> RefreshSpecPortAndStateAsync() => throw new NotSupportedException();
            public Task RefreshBltPortsAsync() => throw new NotSupportedException();
            public Task<bool> CheckBltModeAsync() => throw new NotSupportedException();
            public Task<string> CheckDevicesForPairingAsync() => throw new NotSupportedException();
            public Task<string> PrepareSpectrum() => throw new NotSupportedException();
            public Task<string> SetModeScan() => throw new NotSupportedException();
            public ModemSpectraData.ModemSpectrumParams SpecParams => throw new NotSupportedException();
            public Task<string> CheckDevicesForUnpairingAsync(string pairedBlt) => throw new NotSupportedException();
            public Task<string> GetSpectrumParams() => throw new NotSupportedException();
            public Task<string> GetModemInternalIdAsync() => throw new NotSupportedException();
            public Task RefreshAllDriverPortAndStateAsync() => throw new NotSupportedException();
            public Task CheckPairingWaiting() => throw new NotSupportedException();
        }

        private sealed class StatusRecorder : IObserver<IPairingStatus>
        {
            public List<IPairingStatus> Statuses { get; } = new List<IPairingStatus>();

            public bool Completed { get; private set; }

            public void OnNext(IPairingStatus value) => Statuses.Add(value);

            public void OnError(Exception error) => throw error;

            public void OnCompleted() => Completed = true;
        }
    }
}
