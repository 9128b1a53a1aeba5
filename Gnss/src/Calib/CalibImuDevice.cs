/*
 * Holds an IMU calibration result that the receiver reports as raw strings, and derives its state,
 * success and a report from them. CalibState parses StateRaw, and Result means that state is
 * ready. IsCalibrated prefers the receiver's own "y" flag and otherwise inspects the offsets. The
 * offset range limits are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gnss.Calib
{
    public class CalibImuDevice : CalibDevice
    {
        public string StateRaw { get; set; }
        public string IsCalibratedRaw { get; set; }
        public string ImuGoffsUse { get; set; }

        public ImuCalibState CalibState
        {
            get
            {
                ImuCalibState st;
                return (!Enum.TryParse(StateRaw, true, out st)) ? ImuCalibState.none : st;
            }
        }

        /// <summary>
        /// Only a lowercase "y" counts; anything else, including null, means the default offsets
        /// are in use.
        /// </summary>
        public bool IsCurrentCalib { get { return ImuGoffsUse == "y"; } }
        public string IsCurrentCalibStr { get { return IsCurrentCalib ? "user" : "default"; } }

        public override bool Result { get { return CalibState == ImuCalibState.ready; } }
        public override bool IsCalibrated
        {
            get
            {
                if (IsCalibratedRaw == null)
                    return CheckNewOffsets;

                // Any value other than exactly "y" gives false.
                return IsCalibratedRaw == "y";
            }
        }

        public override float[] OffsetsParams
        {
            get
            {
                float[] param = CalibParams;
                // Returns a new copy on each call, so callers can change it without touching
                // CalibParams; null stays null.
                return (param == null) ? null : param.ToArray();
            }
        }

        private bool CheckNewOffsets
        {
            get
            {
                // Needs exactly six offsets and is true when any of the last three is non-zero.
                // Example: 1,2,3,0,0,0 gives false, while 1,2,3,0,0.5,0 gives true.
                if (OffsetsParams != null && OffsetsParams.Length == 6)
                    return OffsetsParams.Skip(3).Any(of => of != 0.0f);
                return false;
            }
        }

        private bool CheckOffsets()
        {
            // Upper bound only, and strict: 20 fails, while negative values of any size pass.
            return OffsetsParams.All(of => (of < OffsetImuMax));
        }

        private bool CheckOffsetsStrong()
        {
            // Inclusive range: 8 and 11 pass, 7.9 fails.
            return OffsetsParams.All(of => (of >= OffsetImuStrongMin && of <= OffsetImuStrongMax));
        }

        public static float OffsetImuMax { get; set; } = 20.0f;
        public static float OffsetImuStrongMin { get; set; } = 8.0f;
        public static float OffsetImuStrongMax { get; set; } = 11.0f;

        public override Dictionary<string, string> ReportParams
        {
            get
            {
                // Pass or fail here follows Result (state ready), not IsCalibrated. Both offset
                // fields are the raw strings as received.
                return new Dictionary<string, string>
                {
                    { "result", Result ? "Passed" : "Failed" },
                    { "offsets", CalibParamsRaw },
                    { "gyro_offsets", GyroCalibParamsRaw }
                };
            }
        }

        public string GyroCalibParamsRaw { get; set; }
    }
}
