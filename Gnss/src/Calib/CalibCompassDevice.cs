/*
 * Holds compass calibration device values, Out and VarnB.
 */
namespace Gnss.Calib
{
    public class CalibCompassDevice : CalibDevice
    {
        public float Out { get; set; }
        public float VarnB { get; set; }
    }
}
