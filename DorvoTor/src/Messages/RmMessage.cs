using DorvoTor.Enums;
using System;

namespace DorvoTor.Messages
{
    // (1.5.4.4) RAIM Integrity and Monitoring Message
    public class RmMessage : TelnerenMessageBin
    {
        public RmMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // 0-No RAIM computed 1-RAIM offline 2-RAIM Operational
        public Byte RaimInd { get; set; }

        // Number of degree of freedom
        public Byte NDof { get; set; }

        /// <summary>
        /// Kept so the property list follows the byte layout of the message.
        /// </summary>
        public Byte Reserved { get; set; }

        // 0-No integrity control, nominal operation
        // 2-HPL alert(DHpl > 0)
        // 4-VPL alert(DVpl > 0)
        // 6-HPL & VPL alert
        public Byte AlertFlags { get; set; }

        /// <summary>
        /// Casts the raw byte straight to RmIntegrity, so each bit of AlertFlags is read as the
        /// enum value of the same number.
        /// </summary>
        public RmIntegrity Alert {get { return (RmIntegrity)this.AlertFlags; }}


        // Lower limit value for horizontal position error [units=m]
        public Single DHpl { get; set; }

        // Lower limit value for vertical position error [units=m]
        public Single DVpl { get; set; }

        //Number of measurements
        public Byte CToRaim { get; set; }

        /// <summary>
        /// Tests bit 0x1 of AlertFlags (RmIntegrity.HPL_ALERT).
        /// </summary>
        public bool HplAlert => (this.Alert & RmIntegrity.HPL_ALERT) == RmIntegrity.HPL_ALERT;

        /// <summary>
        /// Tests bit 0x2 of AlertFlags (RmIntegrity.VPL_ALERT).
        /// </summary>
        public bool VplAlert => (this.Alert & RmIntegrity.VPL_ALERT) == RmIntegrity.VPL_ALERT;
    }
}
