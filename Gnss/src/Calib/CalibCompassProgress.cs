/*
 * Progress record for compass calibration: data collection must have succeeded by the halfway
 * point, and the check must have passed at 100.
 */
using System;

namespace Gnss.Calib
{
    public class CalibCompassProgress : CalibDeviceProgress
    {
        public override bool IsError
        {
            get
            {
                // Example: Progress 60 with IsCollected false is an error. Progress 100 with
                // IsChecked false is also an error, even when collected.
                return (Progress >= 50.0f && !IsCollected) || (Progress == 100.0f && !IsChecked);
            }
        }

        public override bool IsCompleted
        {
            get
            {
                // Requires exactly 100. At 99.9 the record is neither complete nor, if collected,
                // in error.
                return Progress == 100.0f && IsChecked;
            }
        }

        public bool IsCollected { get; set; }
        public bool IsChecked { get; set; }
        public float Progress { get; set; }
    }
}   
