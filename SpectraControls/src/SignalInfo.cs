/*
 * Pairs a satellite signal's system, code, signal-to-noise value and elevation, and derives a
 * positive loss figure from them on request.
 */
using DorvoTor.Enums;
using Utilities;

namespace SpectraControls
{
    public class SignalInfo
    {
        public SatSystem Sys { get; set; }
        public SignalCode Code { get; set; }
        public byte Sn { get; set; }
        public sbyte El { get; set; }
        public double SnLoss { get; set; }

        public SignalInfo(byte sn, sbyte el, SatSystem sys, SignalCode code = SignalCode.ca)
        {
            Sys = sys;
            Sn = sn;
            El = el;
            Code = code;
        }

        public void GetSnLoss()
        {
            var snLoss = SpectrumUtilities.GetSnLoss(El, Sn, Sys, Code);
            // A result of -3.5 stores 3.5; zero or positive leaves SnLoss as it was.
            if (snLoss < 0)
            {
                SnLoss = -snLoss;
            }
        }
    }
}
