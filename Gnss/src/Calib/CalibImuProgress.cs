/*
 * IMU calibration progress parsed from a raw state string and a raw epoch counter array.
 * ProgressRaw holds total epochs first and collected epochs second, and arrays shorter than two
 * entries count as zero.
 */
using System;

namespace Gnss.Calib
{
    public class CalibImuProgress : CalibDeviceProgress
    {
        public string StateRaw { get; set; }
        public int[] ProgressRaw { get; set; }
        public int TotalEpochs
        {
            get { return ProgressRaw == null || ProgressRaw.Length <= 1 ? 0 : ProgressRaw[0]; }
        }
        public int CollectedEpochs
        {
            get { return ProgressRaw == null || ProgressRaw.Length <= 1 ? 0 : ProgressRaw[1]; }
        }
        public int Progress
        {
            // Zero total counts as 100; otherwise integer percent, for example 50 of 200 epochs
            // gives 25.
            get { return TotalEpochs == 0 ? 100 : 100 * CollectedEpochs / TotalEpochs; }
        }

        public ImuCalibState CalibState
        {
            get
            {
                ImuCalibState calibState;
                // Case-insensitive parse; an unknown or null string gives none.
                return Enum.TryParse(StateRaw, true, out calibState) ? calibState : ImuCalibState.none;
            }
        }

        public override bool IsCompleted
        {
            get { return CalibState == ImuCalibState.ready; }
        }

        public override bool IsError
        {
            get { return CalibState == ImuCalibState.error; }
        }
        public override bool IsCanceled
        {
            get { return CalibState == ImuCalibState.aborted; }
        }
    }
}
