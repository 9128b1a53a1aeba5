namespace Gnss.Calib
    {
    /// <summary>
    /// States of the IMU calibration process, as reported by the receiver.
    /// </summary>
    public enum ImuCalibState
        {
        /// <summary>
        /// First member, so it is the default value: a state that has not been read yet shows as
        /// none.
        /// </summary>
        none,
        /// <summary>
        /// calibration is on
        /// </summary>
        active,
        /// <summary>
        /// calibration is ready
        /// </summary>
        ready,
        /// <summary>
        /// calibration was stopped
        /// </summary>
        aborted,
        /// <summary>
        /// the receiver is in Error
        /// </summary>
        error
        }
    }
