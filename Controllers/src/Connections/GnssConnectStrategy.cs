/*
 * Runs one GNSS receiver connection over a transport from start to teardown. A temporary
 * GnssConnectionModel is started and reports its port states to the channel until the session-open
 * attempt ends. It is adopted only when the open succeeds and the receiver reports a non-empty ID,
 * and is then registered with the main view model and attached to the channel. After all of the
 * model's tasks finish, a TCP port moves to the front of the recent list and is saved, the session
 * is removed from the main model and the channel's restore settings are set. Exceptions are logged
 * and swallowed, and the finally block disposes the model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Communication.Transport;
using Controllers.Receiver;
using Utilities;

namespace Controllers.Connections
{
	public class GnssConnectStrategy : ConnectStrategy
	{
		public override async Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel)
		{
			Logger.TraceInfo("Gnss ConnectAsync " + channel.Port.GnssModel + " " +  channel.Port.GnssId);
			GnssConnectionModel gnssModel = null;
			GnssConnectionModel gnssModelTmp = null;

			try
			{
				gnssModelTmp = new GnssConnectionModel(transport);
				// The channel shows a detecting state at progress 0 until the result of the open
				// replaces it.
				channel.State = Communication.PortState.GetDetectingState(LocalResources.Properties.Resources.Connecting,0);
				var portUnsubscriber = gnssModelTmp.Subscribe(channel as IObserver<Communication.PortState>);
				var tasks = gnssModelTmp.StartAsync().ToList();
				// Runs on the captured UI context, so the view-model updates must be made from the
				// thread that started the connection. Unwrap makes the wait below cover the whole
				// async registration, not just its start.
				tasks.Add(gnssModelTmp.OpenSession().ContinueWith(async (antecedent) =>
				{
					// The port-state subscription ends as soon as the open attempt finishes,
					// whatever its outcome.
					if (portUnsubscriber != null) portUnsubscriber.Dispose();
					// A faulted or canceled open leaves gnssModel null, so after the wait the
					// method returns without touching the main model.
					if (antecedent.Status == TaskStatus.RanToCompletion)
					{
						if (antecedent.Result && !string.IsNullOrEmpty(gnssModelTmp.Id))
						{
							gnssModel = gnssModelTmp;
							// A different receiver was last seen on this channel, so the main
							// model is told to stop connecting to that one before the new one is
							// added.
							if (channel.LastDevice != null && channel.LastDevice != gnssModel.Id)
								mainModel.StopConnecting(channel.LastDevice);
							await mainModel.AddGnssViewModel(gnssModel);
							channel.State = Communication.PortState.GetConnectedState(Communication.ConnectionProtocolType.GNSS, gnssModel.Model);
							channel.Session = gnssModel;

							Logger.TraceInfo("Gnss ConnectAsync Added channel " + channel.Port.GnssModel + " ID " + channel.Port.GnssId + " receiver " + gnssModel.Model + " ID " + gnssModel.Id);
							// The port keeps the receiver's model and ID for later connections
							// through it.
							channel.Port.GnssModel = gnssModel.Model;
							channel.Port.GnssId = gnssModel.Id;

						}
						else
						{
							Logger.TraceInfo("ConnectAsync Close session ");
							gnssModelTmp.CloseSession();
						}
					}

				}, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());

				await Task.WhenAll(tasks);
				// Nothing was adopted, so there is no session to remove; the finally block still
				// disposes the temporary model.
				if (gnssModel == null) return;
				// Remove followed by Insert at index 0 keeps one entry for this port and puts it
				// first, and the whole list is then written back to Config.
				if (channel.Port is TcpPort && !channel.State.Error)
				{
					var tcpPort = channel.Port as TcpPort;
					tcpPort.Name = mainModel.GetCustomName(gnssModel.Uuid);
					if (mainModel.CommunicationViewModel.TcpPorts.Contains(tcpPort))
						mainModel.CommunicationViewModel.TcpPorts.Remove(tcpPort);
					mainModel.CommunicationViewModel.TcpPorts.Insert(0, tcpPort);
					Config.Instance.LastTcpConnections =
						mainModel.CommunicationViewModel.TcpPorts.ToList();
				}
				Logger.TraceInfo("Gnss ConnectAsync RemoveGnssSession " + gnssModel.Uuid.ToString() + " " + channel?.ToString());
				await mainModel.RemoveGnssSession(gnssModel.Uuid, channel);

				// The restore counter restarts, and automatic restore is turned off only when the
				// user closed the session.
				channel.RestoreParams.Count = 0;
				channel.IsRestorable = !gnssModel.ClosedByUser;
				gnssModel.Dispose();
				Logger.TraceInfo("Gnss ConnectAsync finish restorable " + channel.IsRestorable.ToString() + " count " + channel.RestoreParams.Count.ToString() + " attempt " + channel.RestoreParams.Attempts.ToString());
			}
			catch (Exception ex)
			{
				Logger.TraceError(ex);
			}
			finally
			{
				if (gnssModelTmp != null) gnssModelTmp.Dispose();
			}
		}
	}
}
