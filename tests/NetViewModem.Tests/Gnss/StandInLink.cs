using System;
using System.Collections.Generic;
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

        public static async Task<StandInLink> OpenAsync(Action<Receiver> setUp = null)
        {
            var receiver = new Receiver();
            setUp?.Invoke(receiver);
            receiver.Start(0);
            var settings = new TcpConnectionSet().Properties;
            settings[Constants.AddressProperty] = "127.0.0.1";
            settings[Constants.PortProperty] = receiver.Port.ToString();
            var transport = TransportFactory.CreateTransport(TcpProperties.ParseProperty(settings));
            if (!await transport.OpenAsync())
                throw new InvalidOperationException(transport.Error);
            var session = new GnssSession(transport);
            session.StartAsync();
            return new StandInLink(receiver, transport, session);
        }

        public void Dispose()
        {
            Session.Dispose();
            Receiver.Stop();
        }
    }
}
