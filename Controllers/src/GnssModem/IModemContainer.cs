/*
 * Holds the concrete modem view model held by a container object.
 */
using Controllers.Modem;

namespace Controllers.GnssModem
{
	public interface IModemContainer
	{
		// конкретная модель модема
		IModemViewModel InnerModem { get; set; }
	}
}
