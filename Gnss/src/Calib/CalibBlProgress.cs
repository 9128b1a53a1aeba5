/*
 * Progress record for a BL calibration, built from a state word and a percentage. The state word
 * alone decides completion (ready) and cancellation (off).
 */
using System;

namespace Gnss.Calib
{
    public class CalibBlProgress : CalibDeviceProgress
    {
        public string StateRaw { get; set; }
        public int    ProgressPercent { get; set; }
        public int    Progress { get { return ProgressPercent; } }

        public BlCalibState CalibState
        {
            get
            { 
                BlCalibState st;
                // Matching ignores case, so "Ready" maps to ready. Null or unknown text maps to
                // none.
                return (!Enum.TryParse(StateRaw, true, out st)) ? BlCalibState.none : st;
            }
        }

        public override bool IsCompleted
        {
            get { return CalibState == BlCalibState.ready; }
        }

        public override bool IsError
        {
            // Never reports an error, so only IsCompleted and IsCanceled carry an outcome.
            get { return false; }
        }

        public override bool IsCanceled
        {
            get { return CalibState == BlCalibState.off; }
        }
    }
}
