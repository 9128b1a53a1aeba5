/*
 * Plain value type for X, Y and Z doubles; being a struct, each assignment copies all three.
 */
namespace DorvoTor.Messages
{
    // Cartesian position
    public struct CartesianPos
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

    }
}
