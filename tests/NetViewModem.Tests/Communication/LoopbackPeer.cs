using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Communication;
using Communication.Gnss;
using Communication.Transport;
using DorvoTor;
using Utilities;
using Constants = Communication.Constants;

namespace NetViewModem.Tests.CommunicationTests
{
    /// <summary>
    /// The device end of a TCP link: listens on a free loopback port and, once the session has
    /// connected, reads and writes raw bytes.
    /// </summary>
    internal sealed class LoopbackPeer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient _client;

        public LoopbackPeer()
        {
            _listener.Start();
        }

        public int Port => ((IPEndPoint) _listener.LocalEndpoint).Port;

        public NetworkStream Stream { get; private set; }

        /// <summary>
        /// TCP settings as ConnectionSet saves them, pointing at this peer.
        /// </summary>
        public Dictionary<string, string> Settings(string logicalPort = "", bool ssl = false)
        {
            var settings = new TcpConnectionSet().Properties;
            settings[Constants.AddressProperty] = "127.0.0.1";
            settings[Constants.PortProperty] = Port.ToString();
            settings[Constants.LogicalPortProperty] = logicalPort;
            settings[Constants.SslProperty] = ssl.ToString();
            return settings;
        }

        /// <summary>
        /// Opens the transport the factory makes for this peer and wraps it in a started GNSS
        /// session, as the program does.
        /// </summary>
        public async Task<GnssCommunicationSession> OpenSessionAsync(string logicalPort = "")
        {
            var transport = TransportFactory.CreateTransport(TcpProperties.ParseProperty(Settings(logicalPort)));
            var accepting = _listener.AcceptTcpClientAsync();
            if (!await transport.OpenAsync())
                throw new InvalidOperationException(transport.Error);
            _client = await accepting;
            _client.NoDelay = true;
            Stream = _client.GetStream();
            Stream.ReadTimeout = 10000;
            var handler = new TelnerenChunkHandler(new Regex("(RE|ER)([0-9a-fA-F]{3})"));
            var session = new GnssCommunicationSession(transport, new ChunkProtocol<RawGnss>(handler));
            session.StartAsync();
            return session;
        }

        public byte ReadByte()
        {
            var value = Stream.ReadByte();
            if (value < 0)
                throw new EndOfStreamException();
            return (byte) value;
        }

        public byte[] Read(int count)
        {
            var bytes = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = Stream.Read(bytes, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return bytes;
        }

        public void Write(params byte[] bytes)
        {
            Stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// CRC-16/XMODEM worked bit by bit, independent of the code under test.
        /// </summary>
        public static ushort Crc(IEnumerable<byte> bytes, ushort crc = 0)
        {
            foreach (var b in bytes)
            {
                crc ^= (ushort) (b << 8);
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort) ((crc << 1) ^ 0x1021) : (ushort) (crc << 1);
            }
            return crc;
        }

        public void Dispose()
        {
            _client?.Close();
            _listener.Stop();
        }
    }
}
