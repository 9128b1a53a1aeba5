// A stand-in for the firmware and update service: console entry point.
using System;
using StandIns;

namespace FirmwareService
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: port (0 picks a free one) and the folder of the files (default: the
        /// current folder). Prints "PORT n" once listening and runs until Ctrl+C.
        /// </summary>
        private static int Main(string[] args)
        {
            var server = new FirmwareServer(args.Length > 1 ? args[1] : ".");
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            return StandInConsole.Run(server.Port, server.Stop);
        }
    }
}
