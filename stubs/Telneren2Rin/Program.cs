// A plain stand-in for the RINEX converter: converts nothing, says so for the file it is given.
using System;
using System.Linq;

namespace Telneren2Rin
{
    internal static class Program
    {
        /// <summary>
        /// The last argument is the file to convert; prints that it is not converted and ends
        /// with exit code 1.
        /// </summary>
        private static int Main(string[] args)
        {
            Console.WriteLine((args.LastOrDefault() ?? string.Empty) + ": not converted, no RINEX converter here");
            return 1;
        }
    }
}
