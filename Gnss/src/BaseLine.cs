using DorvoTor.Enums;

namespace Gnss
{
    /// <summary>
    /// One baseline between two antennas ("AB" is A to B), in metres.
    /// </summary>
    public class BaseLine
    {
        public string Name { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public SolutionType Solution { get; set; }
    }
}
