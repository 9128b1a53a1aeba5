// A small working replacement of the real-time logger program: records a receiver link into files of a given period.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RealTimeLogger
{
    /// <summary>
    /// Switches, as Controllers.RealTimeLogger passes them: -r the link ("TCP:host:port[:logical
    /// port][:password]" or "Serial:port:baud"), -d the folder, -t the seconds of one file, -p
    /// the file prefix, -s the message interval, -w the seconds without data after which it
    /// gives up (0: never), -m the messages it orders on the link (telneren or rtcm3; none:
    /// the link's own output). Files are "prefix" + UTC start time + ".telneren" or ".rtcm3";
    /// each second it prints the file and the bytes written. Runs until stopped, the link closes
    /// (exit 1) or no data came in time (exit 2).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            // A switch with an empty value (e.g. no prefix) is followed by the next switch.
            for (var i = 0; i < args.Length; i++)
            {
                var hasValue = i + 1 < args.Length && !(args[i + 1].Length == 2 && args[i + 1][0] == '-' && char.IsLetter(args[i + 1][1]));
                options[args[i]] = hasValue ? args[++i] : string.Empty;
            }
            string Option(string key, string fallback) => options.TryGetValue(key, out var v) ? v : fallback;
            var period = TimeSpan.FromSeconds(Math.Max(1, int.Parse(Option("-t", "3600"), CultureInfo.InvariantCulture)));
            var timeout = TimeSpan.FromSeconds(int.Parse(Option("-w", "0"), CultureInfo.InvariantCulture));
            var messages = Option("-m", string.Empty);
            var folder = Option("-d", ".");
            var prefix = Option("-p", string.Empty);
            var extension = messages == "rtcm3" ? ".rtcm3" : ".telneren";
            Stream link;
            try
            {
                link = Open(Option("-r", string.Empty));
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is UnauthorizedAccessException || e is FormatException)
            {
                Console.Error.WriteLine("Cannot open the link: " + e.Message);
                return 1;
            }
            var order = messages == "rtcm3" ? "/msg/rtcm3/{1004,1006,1012}" : messages == "telneren" ? "/msg/telneren/{RT,RD,PG,ET}" : null;
            if (order != null)
                Send(link, "\n%rtlogger%em,," + order + ":" + Option("-s", "1") + "\r\n");

            var buffer = new byte[4096];
            var lastData = DateTime.UtcNow;
            var lastPrint = DateTime.UtcNow;
            FileStream file = null;
            var fileStart = DateTime.MinValue;
            using (link)
            {
                var reader = link.ReadAsync(buffer, 0, buffer.Length);
                while (true)
                {
                    var now = DateTime.UtcNow;
                    if (file == null || now - fileStart >= period)
                    {
                        file?.Dispose();
                        fileStart = now;
                        file = File.Create(Path.Combine(folder, prefix + now.ToString("yyMMdd_HHmmss", CultureInfo.InvariantCulture) + extension));
                        Console.WriteLine("Opened " + Path.GetFileName(file.Name));
                    }
                    if (reader.Wait(200))
                    {
                        if (reader.IsFaulted || reader.Result <= 0)
                        {
                            file.Dispose();
                            Console.Error.WriteLine("The link is closed");
                            return 1;
                        }
                        file.Write(buffer, 0, reader.Result);
                        file.Flush();
                        lastData = now;
                        reader = link.ReadAsync(buffer, 0, buffer.Length);
                    }
                    if (timeout > TimeSpan.Zero && now - lastData > timeout)
                    {
                        file.Dispose();
                        Console.Error.WriteLine("No data for " + timeout.TotalSeconds + " s");
                        return 2;
                    }
                    if (now - lastPrint >= TimeSpan.FromSeconds(1))
                    {
                        lastPrint = now;
                        Console.WriteLine(Path.GetFileName(file.Name) + ": " + file.Length + " bytes");
                    }
                }
            }
        }

        /// <summary>
        /// The link's stream; after a TCP connect the logical port and the password follow, one
        /// line each.
        /// </summary>
        private static Stream Open(string address)
        {
            var parts = address.Split(':');
            if (parts[0].Equals("TCP", StringComparison.OrdinalIgnoreCase) && parts.Length >= 3)
            {
                var stream = new TcpClient(parts[1], int.Parse(parts[2], CultureInfo.InvariantCulture)).GetStream();
                for (var i = 3; i < parts.Length; i++)
                    if (parts[i].Length > 0) Send(stream, parts[i] + "\n");
                return stream;
            }
            if (parts[0].Equals("Serial", StringComparison.OrdinalIgnoreCase) && parts.Length >= 3)
            {
                var port = new SerialPort(parts[1], int.Parse(parts[2], CultureInfo.InvariantCulture));
                port.Open();
                return port.BaseStream;
            }
            throw new FormatException(address);
        }

        private static void Send(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
