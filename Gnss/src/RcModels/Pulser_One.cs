/*
 * Triumph1_Mp variant reporting PulserOne with a fixed part number string.
 */
namespace Gnss.RcModels
{
	class Pulser_One : Triumph1_Mp
	{
		public Pulser_One(RcModelProperties properties)
			: base(properties)
		{
		}

		protected override RcModel RcModel => RcModel.PulserOne;

		public override string PartNumber => "01-730100-XXXX";
	}
}
