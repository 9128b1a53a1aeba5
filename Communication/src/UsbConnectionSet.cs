using System.Collections.Generic;

namespace Communication
{
    /// <summary>
    /// USB connection settings whose only default property is an empty receiver id, the value that
    /// ToString prints.
    /// </summary>
    public class UsbConnectionSet : ConnectionSet
    {
        public override ConnectionChannelType ChannelType
        {
            get { return ConnectionChannelType.USB; }
        }
        public override Dictionary<string, string> GetDictionary()
        {
            return GetUsbDictionary();
        }
    }
}
