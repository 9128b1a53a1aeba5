using System.Collections.Generic;

namespace Communication {
    /// <summary>
    /// TCP connection settings whose properties default to the TCP dictionary, with empty address
    /// and port fields.
    /// </summary>
    public class TcpConnectionSet : ConnectionSet {
        public override ConnectionChannelType ChannelType {
            get { return ConnectionChannelType.TCP; }
        }
        public override Dictionary<string, string> GetDictionary() {
            return GetTcpDictionary();
        }
    }
}
