using System.Linq;
using Gnss.Calib;
using Gnss.Greis;

namespace Gnss
{
    /// <summary>
    /// The calibration progress parsers of GreisParamUtilities; kept apart because their result
    /// classes build on the calibration roots.
    /// </summary>
    public static partial class GreisParamUtilities
    {
        /// <summary>
        /// Null when the orientation or the percentages are missing.
        /// </summary>
        public static CalibAccelProgress ParseAccelProgressReply(IGreisReply[] replies)
        {
            var orient = Value(replies, "lvl_orient");
            var progress = Value(replies, "lvl_progress");
            if (orient == null || progress == null) return null;
            return new CalibAccelProgress
            {
                Orient = ToInt(orient),
                Progress = Items(progress).Select(ToInt).ToArray()
            };
        }

        public static CalibCompassProgress ParseCompassProgressReply(IGreisReply[] replies)
        {
            if (replies == null) return null;
            return new CalibCompassProgress
            {
                IsCollected = GetBool(Value(replies, "mag_collected")),
                IsChecked = GetBool(Value(replies, "mag_checked")),
                Progress = ToFloat(Value(replies, "mag_progress"))
            };
        }

        public static CalibGyroProgress ParseGyroProgressReply(IGreisReply[] replies)
        {
            if (replies == null) return null;
            return new CalibGyroProgress { Progress = ToFloat(Value(replies, "gyro_progress")) };
        }

        public static CalibImuProgress ParseImuProgressReply(IGreisReply[] replies)
        {
            if (replies == null) return null;
            var progress = Value(replies, "imu_progress");
            return new CalibImuProgress
            {
                StateRaw = Value(replies, "imu_state"),
                ProgressRaw = progress == null ? null : Items(progress).Select(ToInt).ToArray()
            };
        }

        public static CalibBlProgress ParseBlProgressReply(IGreisReply[] replies)
        {
            if (replies == null) return null;
            return new CalibBlProgress
            {
                StateRaw = Value(replies, "bl_state"),
                ProgressPercent = ToInt(Value(replies, "bl_progress"))
            };
        }
    }
}
