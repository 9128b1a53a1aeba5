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
using Controllers;
using Controllers.Connections;
using Controllers.Modem;
using Controllers.Receiver;
using Controllers.Terminal;
using ModemStandIn;
using NetInterfaces;
using ReceiverStandIn;
using Xunit;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// Connecting through CommunicationViewModel.ConnectAsync as the main window does (one TCP
    /// channel, no WMI), against the receiver or modem stand-in, or a loopback terminal peer.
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
            var radio = new RadioModem();
            radio.Start(0);
            try
            {
                var main = Main(ConnectionProtocolType.Modem);
                var channel = TcpChannel(main, radio.Port);

                var connecting = _ui.Run(() => main.CommunicationViewModel.ConnectAsync(channel));
                var modem = await WaitFor(() => main.Devices.OfType<ModemViewModel>().FirstOrDefault(m => m.Inited));
                await WaitFor(() => channel.Session);

                Assert.Equal(new[] {"+++", "AT+INFO", "AT+DSTADDR?", "AT+PORTDATA?"}, radio.Commands);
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
            finally
            {
                radio.Stop();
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
    }
}
