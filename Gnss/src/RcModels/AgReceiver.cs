/*
 * Model definition for RcModel.Ag that reports no modem or modem driver and always counts as
 * Linux.
 */
namespace Gnss.RcModels
{
	class AgReceiver : SpecificModelBase
	{
		public AgReceiver(RcModelProperties properties)
			: base(properties)
		{
		}

		protected override RcModel RcModel => RcModel.Ag;

		public override bool HasModem => false;
		public override bool HasModemDriver => false;
		public override bool IsLinux => true;

	}
}
