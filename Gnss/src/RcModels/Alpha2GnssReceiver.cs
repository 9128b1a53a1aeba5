/*
 * Alpha2 model definition without modem or modem driver, whose DevicesSendPack is the two Blt
 * client packs from GreisParamUtilities, built once per instance.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
	class Alpha2GnssReceiver : SpecificModelBase
	{
		private readonly GreisCommand[] _devicesSendPack = {GreisParamUtilities.GetBltClientPack(), GreisParamUtilities.GetBltAddrClientPack()};

		public Alpha2GnssReceiver(RcModelProperties properties)
			: base(properties)
		{
		}

		protected override RcModel RcModel => RcModel.Alpha2;

	    public override GreisCommand[] DevicesSendPack => _devicesSendPack;

	    public override bool HasModem => false;
		public override bool HasModemDriver => false;
	}
}
