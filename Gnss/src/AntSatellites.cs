using System.Collections.Generic;
using System.Linq;
using DorvoTor.Enums;

namespace Gnss
{
    /// <summary>
    /// Satellites of one epoch (of one antenna, or of all), with views per system.
    /// </summary>
    public class AntSatellites
    {
        public List<SatInfo> Satellites { get; set; } = new List<SatInfo>();

        public void Add(SatInfo satInfo)
        {
            Satellites.Add(satInfo);
        }

        /// <summary>
        /// The per-system views are read live from Satellites, in its order.
        /// </summary>
        public IEnumerable<SatInfo> gps => OfSystem(SatSystem.GPS);

        public IEnumerable<SatInfo> glo => OfSystem(SatSystem.GLO);

        public IEnumerable<SatInfo> gal => OfSystem(SatSystem.GAL);

        public IEnumerable<SatInfo> compass => OfSystem(SatSystem.BDS);

        private IEnumerable<SatInfo> OfSystem(SatSystem system)
        {
            return Satellites.Where(s => s.SatSys == system);
        }
    }
}
