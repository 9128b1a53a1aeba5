using System.Threading.Tasks;
using Communication.Transport;

namespace Controllers.Connections
{
	/// <summary>
	/// One implementation per protocol: receiver, modem or terminal.
	/// </summary>
	public interface IConnectStrategy
	{
		/// <summary>
		/// Tries to connect to a receiver using connection settings of a given channel item.
		/// </summary>
		/// <param name="transport">Target transport object</param>
		/// <param name="channel">Channel settings</param>
		/// <param name="mainModel">Main window model</param>
		/// <returns>Asynchronous operation</returns>
		Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel);
	}
}
