/*
 * Protection-level alarm: horizontal and vertical protection levels, two figures of merit and an
 * alert bit mask read through SBASIntegrity flags.
 */
using System;

namespace DorvoTor
{
    [Flags]
    public enum SBASIntegrity : int
    {
        GBAS_NO_ALERT = 0,
        GBAS_VPL_ALERT = 1,
        GBAS_HPL_ALERT = 2,
        GBAS_BAM_ALERT = 4
    }

    public class PositionLevelAlarmMessage : TelnerenMessageBin
    {
        public float HPl { get; set; }

        public float VPl { get; set; }

        public float HFom { get; set; }

        public float VFom { get; set; }

        public ushort AlertFlags { get; set; }

        public SBASIntegrity Alert => (SBASIntegrity)AlertFlags;

        /// <summary>
        /// Each property tests one bit, so AlertFlags 5 sets VplAlert and BamAlert but not
        /// HplAlert. The bits differ from RmIntegrity, where HPL is bit 0.
        /// </summary>
        public bool VplAlert => (Alert & SBASIntegrity.GBAS_VPL_ALERT) == SBASIntegrity.GBAS_VPL_ALERT;

        public bool HplAlert => (Alert & SBASIntegrity.GBAS_HPL_ALERT) == SBASIntegrity.GBAS_HPL_ALERT;

        public bool BamAlert => (Alert & SBASIntegrity.GBAS_BAM_ALERT) == SBASIntegrity.GBAS_BAM_ALERT;

        public PositionLevelAlarmMessage(string header, byte cs): base(header, cs) {}
    }
}
