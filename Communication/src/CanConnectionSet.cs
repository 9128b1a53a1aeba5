/*
 * Connection settings that report the CAN channel and start with an empty property dictionary,
 * which Properties fills lazily on first read.
 */
using System.Collections.Generic;

namespace Communication
{
    public class CanConnectionSet : ConnectionSet
    {
        public override ConnectionChannelType ChannelType
        {
            get { return ConnectionChannelType.CAN; }
        }
        public override Dictionary<string, string> GetDictionary()
        {
           return new Dictionary<string, string>();
        }
    }
}
