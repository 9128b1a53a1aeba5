// Shared by the console stand-ins in stubs/ (each project links this file): the loopback
// listener and the console run.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns
{
    /// <summary>
    /// A TCP listener on 127.0.0.1 (port 0 picks a free one) that hands each client to accept on
    /// one background thread, until Stop.
    /// </summary>
    internal sealed class LoopbackListener
    {
        private readonly TcpListener _listener;

        public LoopbackListener(int port, Action<TcpClient> accept, string name)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(() => AcceptLoop(accept)) { IsBackground = true, Name = name }.Start();
        }

        public int Port { get; }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop(Action<TcpClient> accept)
        {
            try
            {
                while (true)
                    accept(_listener.AcceptTcpClient());
            }
            catch (SocketException)
            {
                // Listener stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    internal static class StandInConsole
    {
        /// <summary>
        /// Prints "PORT n" for the started stand-in, runs until Ctrl+C, then stops it.
        /// </summary>
        public static int Run(int port, Action stop)
        {
            Console.WriteLine("PORT " + port);
            Console.Out.Flush();
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            stop();
            return 0;
        }
    }
}
