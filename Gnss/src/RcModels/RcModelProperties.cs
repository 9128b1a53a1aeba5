using System.Collections.Generic;

namespace Gnss.RcModels
{
    /// <summary>
    /// Name of a receiver model and the ports its Bluetooth (or serial) links use.
    /// </summary>
    public class RcModelProperties
    {
        /// <summary>
        /// hasTwoBltPorts is true exactly when bltPorts holds both "/dev/blt/a" and "/dev/blt/b";
        /// it only mirrors the list, so it is not kept.
        /// </summary>
        public RcModelProperties(string model, List<string> bltPorts, bool hasTwoBltPorts)
        {
            Name = model;
            BltPorts = bltPorts;
        }

        public string Name { get; }

        /// <summary>
        /// Settable, because a model switched to a Linux board gets a new port list.
        /// </summary>
        public List<string> BltPorts { get; set; }
    }
}
