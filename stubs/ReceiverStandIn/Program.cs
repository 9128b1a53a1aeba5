// A stand-in for the GNSS receiver device: console entry point.
using System;
using StandIns;

namespace ReceiverStandIn
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: port (0 picks a free one) and optionally the parameter file. Prints
        /// "PORT n" once listening and runs until Ctrl+C.
        /// </summary>
        private static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var receiver = new Receiver(args.Length > 1 ? args[1] : null);
            receiver.Start(port);
            return StandInConsole.Run(receiver.Port, receiver.Stop);
        }
    }
}
