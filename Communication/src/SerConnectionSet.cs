/*
 * Serial connection settings with the serial defaults, plus a baud rate list and a system name
 * kept as plain properties outside the property dictionary.
 */
using System.Collections.Generic;

namespace Communication {
    public class SerConnectionSet : ConnectionSet {
        public override ConnectionChannelType ChannelType {
            get { return ConnectionChannelType.SER; }
        }
        public override Dictionary<string, string> GetDictionary() {
            return GetSerDictionary();
        }

        public List<int> BaudRates { get; set; }

        public string SystemName { get; set; }
    }
}
