/*
 * GisMo model definition that marks its Blt and Ser devices Ready on construction, leaving other
 * interfaces in their initial state.
 */
using System.Linq;
using NetInterfaces;

namespace Gnss.RcModels
{
    class GisMoreGnssReceiver : SpecificModelBase
    {
        public GisMoreGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
            foreach (var device in Devices.Where(d => d.Symbol == CommunInerfaceType.Blt || d.Symbol == CommunInerfaceType.Ser))
            {
                device.State = ComInterfaceState.Ready;
            }
        }
        
        protected override RcModel RcModel => RcModel.GisMo;
    }
}
