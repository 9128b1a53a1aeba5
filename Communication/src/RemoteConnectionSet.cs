/*
 * Connection settings for the REMOTE channel that start with an empty property dictionary;
 * ToString adds no channel info for them.
 */
using System.Collections.Generic;

namespace Communication
{
    public class RemoteConnectionSet : ConnectionSet
    {
        public override ConnectionChannelType ChannelType
        {
            get { return ConnectionChannelType.REMOTE; }
        }
        public override Dictionary<string, string> GetDictionary()
        {
            return new Dictionary<string, string>();
        }
    }
}
