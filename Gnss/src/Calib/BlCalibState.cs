using System.ComponentModel;

namespace Gnss.Calib
    {
    /// <summary>
    /// List Base line satellite tracking state.
    /// </summary>
    public enum BlCalibState
        {
        /// <summary>
        /// Not used
        /// </summary>
        none,

        /// <summary>
        /// Calibration off.
        /// </summary>
        [Description("calibration off")]
        off,

        /// <summary>
        /// Calibration is On.
        /// </summary>
        [Description("calibration on")]
        run,

        /// <summary>
        /// Waiting RTK fix.
        /// </summary>
        [Description("waiting RTK fixed solution")]
        wait,

        /// <summary>
        /// Calibration complete.
        /// </summary>
        [Description("calibration ready")]
        ready
        }
    }
