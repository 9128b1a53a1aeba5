/*
 * Point with X, Y and Z axes, one kind of CoordinateSystem.
 */
namespace Utilities
{
    public class Cartesian : CoordinateSystem
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
