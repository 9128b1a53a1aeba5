// Shared by the console stand-ins in stubs/ (each project links this file): the loopback
// listener, the HTTP request and reply of the service stand-ins, and the console run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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

    /// <summary>
    /// One HTTP request a connection: its method, target (unescaped), headers (names in lower
    /// case) and body of Content-Length bytes.
    /// </summary>
    internal sealed class HttpRequest
    {
        public string Method;
        public string Target;
        public Dictionary<string, string> Headers;
        public byte[] Body;

        /// <summary>
        /// A loopback listener that reads each client's request on its own thread and hands it
        /// to answer with the stream to reply on.
        /// </summary>
        public static LoopbackListener Listen(int port, Action<HttpRequest, Stream> answer, string name)
        {
            return new LoopbackListener(port, client => new Thread(() => Serve(client, answer)) { IsBackground = true, Name = name }.Start(), name);
        }

        private static void Serve(TcpClient client, Action<HttpRequest, Stream> answer)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = new List<byte>();
                    while (!Encoding.ASCII.GetString(head.ToArray()).EndsWith("\r\n\r\n"))
                    {
                        var b = stream.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var headers = lines.Skip(1).Where(l => l.Contains(':'))
                        .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                    if (headers.TryGetValue("expect", out var expect) && expect.StartsWith("100"))
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    var body = new byte[headers.TryGetValue("content-length", out var length) ? int.Parse(length) : 0];
                    for (var read = 0; read < body.Length;)
                    {
                        var n = stream.Read(body, read, body.Length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    var request = lines[0].Split(' ');
                    answer(new HttpRequest { Method = request[0], Target = Uri.UnescapeDataString(request[1]), Headers = headers, Body = body }, stream);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Writes the reply with its status (e.g. "200 OK"), content type and body, and closes.
        /// </summary>
        public static void Respond(Stream stream, string status, string type, byte[] body)
        {
            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length +
                                                  "\r\nConnection: close\r\n\r\n"));
            Write(stream, body);
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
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
