/*
 * Passes each connect request to the strategy set by SetStrategy, and skips the call when no
 * transport is given.
 */
using System.Threading.Tasks;
using Communication.Transport;

namespace Controllers.Connections
{
    public class ChannelConnector : IChannelConnector
    {
        #region Variables

        /// <summary>
        /// Null until SetStrategy is called, so it must be set before ConnectAsync is called with a
        /// transport.
        /// </summary>
        private IConnectStrategy _strategy;

        #endregion

        #region Public methods

        public void SetStrategy(IConnectStrategy strategy) => _strategy = strategy;

        public async Task ConnectAsync(TransportBase transport, IConnectionChannel channel, IMainViewModel mainModel)
        {
            if (transport is null) return;
            await _strategy.ConnectAsync(transport, channel, mainModel);
        }

        #endregion
    }
}
