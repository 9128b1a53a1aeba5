using System;

namespace DorvoTor.Messages
{
    /// Time offset message.
    public class TimeOffsetMessage : TelnerenMessageBin
    {
        /// <summary>
        /// Both offsets are in seconds.
        /// </summary>
        public TimeOffsetMessage(String header, Byte cs) : base(header, cs)
        {
        }

        // Value of UTC offset from corrected UTC day epoch (UTC_on - KP_Off) [eval=this.Info.Control.UtcOn - this.Info.Control.Off] (CtlInfo.UtcOn - CtlInfo.Off) [eval=this.Info.Control.UtcOn + this.Info.Control.Off] (CtlInfo.UtcOn + CtlInfo.Off)  [units=s format=%+10.6f]
        public Double Val { get; set; }

        // Value of KP offset from KP day epoch (KP_On - KP_Off) [eval=this.Info.Control.KpOn - this.Info.Control.Off] (CtlInfo.KpOn - CtlInfo.Off) [eval=this.Info.Control.KpOn + this.Info.Control.Off]  (CtlInfo.KpOn + CtlInfo.Off) [units=s format=%+10.6f]
        public Double SVal { get; set; }
    }
}
