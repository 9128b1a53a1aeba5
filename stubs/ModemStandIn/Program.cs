// A stand-in for the AW radio modem device: console entry point.
using System;
using StandIns;

namespace ModemStandIn
{
    internal static class Program
    {
        /// <summary>
        /// Argument: the port (0 or none picks a free one). Prints "PORT n" once listening and
        /// runs until Ctrl+C.
        /// </summary>
        private static int Main(string[] args)
        {
            var modem = new RadioModem();
            modem.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            return StandInConsole.Run(modem.Port, modem.Stop);
        }
    }
}
