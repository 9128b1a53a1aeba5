/*
 * DeltaS variant that differs only by reporting RcModel.Delta3S.
 */
using Gnss.Greis;

namespace Gnss.RcModels
{
	class Delta3SGnssReceiver : DeltaSGnssReceiver
	{
		public Delta3SGnssReceiver(RcModelProperties properties)
			: base (properties)
		{
		}

		protected override RcModel RcModel => RcModel.Delta3S;
	}
}
