/*
 * Opens a direct terminal session on a transport with no detection step: the channel is marked
 * connected first, then the session and its view model are registered and run until the session
 * ends. Exceptions put the channel into an error state carrying the message.
 */
using System;
using System.Threading.Tasks;
using Communication.Transport;
using Controllers.Terminal;

namespace Controllers.Connections
{
	public class TerminalConnectStrategy : ConnectStrategy
	{
		public override async Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel)
		{
			try
			{
				channel.State = Communication.PortState.GetConnectedState(Communication.ConnectionProtocolType.Direct);
				var session = new TerminalSession(transport);
				var terminalModel = new TerminalViewModel(session);
				mainModel.AddTerminalViewModel(terminalModel);
				channel.Session = session;
				// WhenAny over the single start task completes when that task does, faulted or
				// not, so Finish always runs before the await below rethrows any fault into the
				// catch block.
				var started = await Task.WhenAny(session.StartAsync());
				terminalModel.Finish();
				await started;
			}
			catch (Exception ex)
			{
				channel.State = Communication.PortState.GetErrorState(ex.Message);
				Utilities.Logger.TraceError(ex);
			}
		}
	}
}
