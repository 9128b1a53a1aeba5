/*
 * Connects a modem either through a channel or directly over a bare transport. ConnectAsync
 * attaches a command/reply file logger and starts a temporary ModemModel, showing its port states
 * on the channel until the open attempt ends. On a successful open it wraps the model in a
 * ModemViewModel, registers that view model and marks the channel connected. Once every task
 * completes, it finishes the view model, sets the channel's modem-restore flag and releases the
 * logger. ConnectDcAsync opens a session on a given transport and returns a view model, or null on
 * failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Communication.Transport;
using C = Communication;
using Controllers.Modem;
using Utilities;

namespace Controllers.Connections
{
    using LocalResources.Properties;
    using Controllers.GnssModem;
    public class ModemConnectStrategy : ConnectStrategy
    {
        public override async Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel)
        {

            ModemModel modemModel = null;
            ModemModel modemModelTmp = null;

            try
            {
                // The log is named after the channel's "Port" connection property, and both
                // replies and sent commands are routed to it.
                var loggerObs = new CommandReplyFileLogger(channel.Port.ConnectionSet.Properties["Port"]);
                modemModelTmp = new ModemModel(transport);
                modemModelTmp.LinkReplyConsumer(loggerObs);
                var unsubscriber = modemModelTmp.SubscribeCommandObserver(loggerObs);
                ModemViewModel model = null;
                var tasks = modemModelTmp.StartAsync().ToList();
                channel.State = Communication.PortState.GetDetectingState(Resources.DetectingString, 0);
                var portUnsubscriber = modemModelTmp.Subscribe(channel as IObserver<Communication.PortState>);

                // Continues on the captured UI context; unlike the GNSS flow, success here needs
                // only a true open result.
                tasks.Add(modemModelTmp.OpenSession().ContinueWith(async (antecedent) =>
                {
                    if (portUnsubscriber != null) portUnsubscriber.Dispose();
                    if (antecedent.Status == TaskStatus.RanToCompletion)
                    {
                        if (antecedent.Result )
                        {
                            modemModel = modemModelTmp;
                            model = new ModemViewModel(modemModel);
                            await mainModel.AddModemViewModel(model);
                            channel.State = Communication.PortState.GetConnectedState(C.ConnectionProtocolType.Modem);
                            channel.Session = modemModel;
                            // Cleared while connected; once the session ends it is set from the
                            // view model's reconnect-wait state.
                            channel.IsModemRestorable = false;

                        }
                        else
                        {
                            modemModelTmp.CloseSession();
                        }
                    }
                    }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());

                await Task.WhenAll(tasks);
                // A null view model means the open failed, so there is nothing to finish.
                if (model != null)
                {

                    model.Finish();
                    channel.IsModemRestorable = model.IsWaitingReconnect;
                }
                if (unsubscriber != null) unsubscriber.Dispose();
                // The session has ended: its log is closed, so a new session can open one.
                loggerObs.Dispose();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            finally
            {
                // The temporary model is disposed only when it was never adopted; an adopted model
                // is not disposed here.
                if (modemModelTmp != null && modemModel == null) modemModelTmp.Dispose();
            }
        }

        public async Task<IModemViewModel> ConnectDcAsync(TransportBase transport)
        {
            CommandReplyFileLogger loggerObs;
            ModemModel modemModelTmp;
            try
            {
                // The log takes the fixed name "inner" instead of a port name.
                loggerObs = new CommandReplyFileLogger("inner");
                modemModelTmp = new ModemModel(transport);
                modemModelTmp.LinkReplyConsumer(loggerObs);
                var unsubscriber= modemModelTmp.SubscribeCommandObserver(loggerObs);
                // On success the logger subscription stays attached to the returned model; on
                // failure it is dropped, and the model is not disposed here.
                if (await modemModelTmp.TryOpenSession())
                    return new ModemViewModel(modemModelTmp);
                if (unsubscriber != null) unsubscriber.Dispose();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            // Reached after a failed open or any logged exception.
            return null;
        }
	}
}
