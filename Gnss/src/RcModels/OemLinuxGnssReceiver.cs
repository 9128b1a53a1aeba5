/*
 * OEM variant for Linux boards that reports AGC and the new spectrum style, and supplies the Linux
 * info packet and the new spectrum init pack.
 */
using Gnss.Greis;
using System.Linq;

namespace Gnss.RcModels
{
    class OemLinuxGnssReceiver : OemGnssReceiver
    {
        public OemLinuxGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }
        public override bool IsNewSpectrum { get; set; } = true;
        public override bool HasAgc { get; } = true;
        /// <summary>
        /// ToArray makes a fresh array on each read, so changing the returned array does not change
        /// LinuxInfoPacket.
        /// </summary>
        public override GreisCommand[] StaticInfoPacket => GreisParamUtilities.LinuxInfoPacket.ToArray();
        public override GreisCommand[] SpectrumInitPack => GreisParamUtilities.GetNewSpectrumParamPack;

        public override bool IsLinux => true;
    }
}
