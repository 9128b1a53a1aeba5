/*
 * Delta3S variant that only changes the reported model to DeltaSm.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
	class DeltaSmGnssReceiver : Delta3SGnssReceiver
	{
		public DeltaSmGnssReceiver(RcModelProperties properties)
			: base(properties)
		{
		}

		protected override RcModel RcModel => RcModel.DeltaSm;
	}
}
