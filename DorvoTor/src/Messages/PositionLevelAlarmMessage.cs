using DorvoTor.Enums;
using System;

namespace DorvoTor.Messages
{
    // (6.0.9) Position level alarm message
    public class PositionLevelAlarmMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Header and checksum are handed to the base class; the level and figure-of-merit fields
        /// are filled in after construction.
        /// </summary>
        public PositionLevelAlarmMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // HPL [units=m format=%0.1f]
        public Single HPl { get; set; }

        // VPL [units=m format=%0.1f]
        public Single VPl { get; set; }

        // HFOM [units=m format=%0.1f]
        public Single HFom { get; set; }

        // VFOM [units=m format=%0.1f]
        public Single VFom { get; set; }

        // Bit flags to indicate GBAS_BAM_ALERT [bitmask={GBAS_NO_ALERT = 0x0, GBAS_VPL_ALERT = 0x1, GBAS_HPL_ALERT = 0x2, GBAS_BAM_ALERT = 0x4}] default(buildinmask)]
        public UInt16 AlertFlags { get; set; }

        /// <summary>
        /// Casts the raw 16-bit field to the flags enum; bits outside the three defined alerts are
        /// kept in the value but no property below tests them.
        /// </summary>
        public SBASIntegrity Alert { get { return (SBASIntegrity)AlertFlags; } }
        /// <summary>
        /// Each alert test masks one bit, so several alerts can be true at once, e.g. AlertFlags
        /// 0x3 sets both VplAlert and HplAlert.
        /// </summary>
        public Boolean VplAlert { get { return (this.Alert & SBASIntegrity.GBAS_VPL_ALERT) == SBASIntegrity.GBAS_VPL_ALERT; } }
        public Boolean HplAlert { get { return (this.Alert & SBASIntegrity.GBAS_HPL_ALERT) == SBASIntegrity.GBAS_HPL_ALERT; } }
        public Boolean BamAlert { get { return (this.Alert & SBASIntegrity.GBAS_BAM_ALERT) == SBASIntegrity.GBAS_BAM_ALERT; } }
    }
}
