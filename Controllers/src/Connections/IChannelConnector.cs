/*
 * Contract for connecting a transport through a channel into the main view model.
 */
using System.Threading.Tasks;
using Communication.Transport;

namespace Controllers.Connections
{
	public interface IChannelConnector
	{
		Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel);
	}
}
