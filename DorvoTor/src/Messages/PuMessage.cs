/*
 * Holds base Cartesian coordinates in an array whose length the caller fixes at construction.
 */
using System;

namespace DorvoTor.Messages
{
    // (6.14.9) Base Cartesian coordinates.
    public class PuMessage : TelnerenMessageBin
    {
        public PuMessage(Int32 size, String header, Byte cs) : base(header, cs)
        {
            // The array gets exactly size entries; a negative size throws when the array is
            // created.
            this.RoversPos = new CartesianPos[size];
        }

        // Rovers coordinates [fixed_size=1..255 default=0000000(3*double(8))]
        public CartesianPos[] RoversPos { get; set; } //Double[3][Max(Num_Posts, 1)]
    }
}
