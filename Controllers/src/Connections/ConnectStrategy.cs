/*
 * Abstract base for connect strategies: each concrete subclass supplies its own ConnectAsync,
 * which ChannelConnector calls through IConnectStrategy.
 */
using System.Threading.Tasks;
using Communication.Transport;

namespace Controllers.Connections
{
    public abstract class ConnectStrategy : IConnectStrategy
    {
        #region Public methods

        public abstract Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel);

        #endregion
    }
}
