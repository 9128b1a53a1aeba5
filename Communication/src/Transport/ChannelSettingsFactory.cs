using System.Collections.Generic;

namespace Communication.Transport
{
    /// <summary>
    /// Turns a saved settings dictionary into the channel description of one channel type.
    /// </summary>
    public abstract class ChannelSettingsFactory
    {
        public abstract IChannelInfo FactoryMethod(Dictionary<string, string> properties);
    }
}
