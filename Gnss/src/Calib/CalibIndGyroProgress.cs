/*
 * Reports gyro calibration progress, complete at 100 or more.
 */
namespace Gnss.Calib
{
    public class CalibIndGyroProgress : CalibDeviceProgress
    {
        public float Progress { get; set; }
        public override bool IsCompleted => Progress >= 100;
    }
}
