/*
 * Status values a port can report, from OK through fault and contact-loss states.
 */
namespace Controllers
{
	public enum PortStatus
	{
		OK,

		Error,

		Degraded,

		Unknown,

		PredFail,

		Starting,

		Stopping,

		Service,

		Stressed,

		NonRecover,

		NoContact,

		LostComm
	}
}
