/*
 * Delta model definition with a modem driver but no modem, whose settable Linux flag also adjusts
 * the Blt port list.
 */
using Gnss.Greis;
using System.Collections.Generic;

namespace Gnss.RcModels
{
    class DeltaGnssReceiver : SpecificModelBase
    {
        private bool _isLinux;

        public DeltaGnssReceiver(RcModelProperties properties)
            : base(properties)
        {
        }

        protected override RcModel RcModel => RcModel.Delta;

        public override bool HasModem => false;
        public override bool HasModemDriver => true;

        public override bool IsLinux
        {
            get => _isLinux;
            set
            {
                // Only true rewrites BltPorts to the two /dev/blt paths; false keeps whatever list
                // is already there.
                _isLinux = value;
                if (_isLinux)
                {
                    // Each time true is set, a new list replaces the existing one.
                    Properties.BltPorts = new List<string>
                                          {
                                              "/dev/blt/a",
                                              "/dev/blt/b"
                                          };
                }
            }
        }
    }
}
