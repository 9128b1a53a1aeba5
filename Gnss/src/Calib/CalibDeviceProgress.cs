namespace Gnss.Calib
{
    /// <summary>
    /// One progress reading of a calibration as the receiver reports it. A process polls it until
    /// it reads completed, failed or cancelled.
    /// </summary>
    public abstract class CalibDeviceProgress
    {
        /// <summary>
        /// False unless the sensor's progress says so; the accelerometer judges completion in its
        /// process instead (per face).
        /// </summary>
        public virtual bool IsCompleted => false;

        public virtual bool IsError => false;

        public virtual bool IsCanceled => false;
    }
}
