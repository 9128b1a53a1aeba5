/*
 * Holds one accelerometer and magnetometer sample from a binary message: a time tag, acceleration
 * and induction arrays, magnitude, temperature and a calibration byte.
 */
using NetInterfaces;

namespace DorvoTor
{
    public class AccMagMessage : TelnerenMessageBin
    {
        public AccMagMessage(string header, byte cs) : base(header, cs) { }

        public uint Time { get; set; }
        public float[] Accelerations { get; set; }
        public float[] Induction { get; set; }
        
        public float Magnitude { get; set; }

        /// <summary>
        /// Temperature
        /// </summary>
        public float Temperature { get; set; }

        public byte Calibrated { get; set; }
    }
}
