using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Communication;
using Communication.Transport;
using Gnss;
using ReceiverStandIn;
using Constants = Communication.Constants;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// The receiver stand-in on a free loopback port and a started GnssSession on a TCP transport
    /// to it, made as the program makes them (TransportFactory, OpenAsync, StartAsync).
    /// </summary>
    internal sealed class StandInLink : IDisposable
    {
        private StandInLink(Receiver receiver, TransportBase transport, GnssSession session)
        {
            Receiver = receiver;
            Transport = transport;
            Session = session;
        }

        public Receiver Receiver { get; }

        public TransportBase Transport { get; }

        public GnssSession Session { get; }

        public static Task<StandInLink> OpenAsync(Action<Receiver> setUp = null)
        {
            var receiver = new Receiver();
            setUp?.Invoke(receiver);
            return OpenAsync(receiver);
        }

        /// <summary>
        /// The given stand-in started on a free port, and a started session to it.
        /// </summary>
        public static async Task<StandInLink> OpenAsync(Receiver receiver)
        {
            receiver.Start(0);
            var transport = await OpenTransportAsync(receiver);
            var session = new GnssSession(transport);
            session.StartAsync();
            return new StandInLink(receiver, transport, session);
        }

        /// <summary>
        /// Detects the receiver as GnssConnectionModel.OpenSession does on a fixed-speed link:
        /// with one more try.
        /// </summary>
        public async Task<bool> DetectAsync()
        {
            return await Session.DetectDevice() || await Session.DetectDevice();
        }

        /// <summary>
        /// The stand-in, not started, with the given lines put over its params.txt (a line "-path"
        /// drops that path).
        /// </summary>
        public static Receiver NewStandIn(params string[] paramLines)
        {
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "params.txt")).ToList();
            foreach (var line in paramLines)
            {
                lines.RemoveAll(l => PathOf(l) == PathOf(line.TrimStart('-')));
                if (!line.StartsWith("-")) lines.Add(line);
            }
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            var receiver = new Receiver(file);
            File.Delete(file);
            return receiver;
        }

        private static string PathOf(string line)
        {
            var text = line.StartsWith("ro ") ? line.Substring(3) : line;
            return text.Split(' ')[0];
        }

        /// <summary>
        /// The TCP transport TransportFactory makes for the started stand-in, opened.
        /// </summary>
        public static async Task<TransportBase> OpenTransportAsync(Receiver receiver)
        {
            var settings = new TcpConnectionSet().Properties;
            settings[Constants.AddressProperty] = "127.0.0.1";
            settings[Constants.PortProperty] = receiver.Port.ToString();
            var transport = TransportFactory.CreateTransport(TcpProperties.ParseProperty(settings));
            if (!await transport.OpenAsync())
                throw new InvalidOperationException(transport.Error);
            return transport;
        }

        public void Dispose()
        {
            Session.Dispose();
            Receiver.Stop();
        }
    }
}
