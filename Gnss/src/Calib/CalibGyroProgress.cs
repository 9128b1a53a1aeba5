/*
 * Gyro calibration progress, complete only when Progress is exactly 100.
 */
using System;

namespace Gnss.Calib
{
    public class CalibGyroProgress : CalibDeviceProgress
    {
        public float Progress { get; set; }

        public override bool IsCompleted
        {
            get { return Progress == 100; }
        }
    }
}
