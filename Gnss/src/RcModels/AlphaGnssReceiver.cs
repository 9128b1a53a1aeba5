/*
 * Alpha model definition whose DevicesSendPack is the pair of Blt client packs, built once per
 * instance.
 */
using NetInterfaces;
using Gnss.Greis;
using System.Linq;

namespace Gnss.RcModels
{
    class AlphaGnssReceiver : SpecificModelBase
    {
        private readonly GreisCommand[] _devicesSendPack = { GreisParamUtilities.GetBltClientPack(), GreisParamUtilities.GetBltAddrClientPack() };
        
        public AlphaGnssReceiver(RcModelProperties properties)
            : base (properties)
        {
            // Marks each Blt device from the base class Ready during construction; other interface
            // types keep their initial state.
            foreach(var device in Devices.Where(d => d.Symbol == CommunInerfaceType.Blt))
            {
                device.State = ComInterfaceState.Ready;
            }
        }

        protected override RcModel RcModel => RcModel.Alpha;
        
        public override GreisCommand[] DevicesSendPack => _devicesSendPack;
    
    }
}
