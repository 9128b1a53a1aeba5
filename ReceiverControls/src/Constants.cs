/*
 * Holds shared string literals: relative folder and resource paths, a file-dialog filter, and
 * fixed key and label names grouped for antenna calibration data and a syslog client.
 */
using Gnss.Messages;
using Controllers;


namespace ReceiverControls
{
    class Constants
    {
        /// <summary>
        /// These are relative paths with backslash separators; the code that uses them decides
        /// which base folder they are resolved against.
        /// </summary>
        internal const string SpecPath = @"DRAVIRIX NET\Gnss_Spectra";
        internal const string RadioSpecPath = @"DRAVIRIX NET\Radio_Spectra";
        /// <summary>
        /// Uses the file-dialog filter format of display text and pattern separated by '|'.
        /// </summary>
        internal const string JsonFilterString = @"JSON file|*.json";

        public const string RadioUpdatesPath = @"Resources\radio_updates.json";
        public const string GsmUpdatesPath = @"Resources\gsm_updates.json";

        public const string Unknown = @"unknown";


        #region Antenna conts

        public const string AntDbName = @"Resources\antennas.db3";

        #region antenna calibrations

        /// <summary>
        /// These are uppercase names, some with spaces or underscores, grouped as
        /// antenna-calibration fields; any code that compares against them depends on these exact
        /// spellings.
        /// </summary>
        public const string Lab = "LAB";
        public const string CalId = "CAL_ID";
        public const string RevDate = "REV DATE";
        public const string TimeRef = "REF";
        public const string Comments = "COMMENTS";
        public const string IntDlyGpsP1 = "INTDLY_GPSP1";
        public const string IntDlyGps = "INTDLY_GPS";
        public const string IntDlyGpsP2 = "INTDLY_GPSP2";
        public const string RefDly = "REFDLY";
        public const string CabDly = "CABDLY";

        #endregion

        #endregion

        #region Syslog client

        /// <summary>
        /// These are readable, space-separated names grouped under the syslog client; the last four
        /// form a separate subgroup.
        /// </summary>
        public const string TimeSync = "Time Sync";
        public const string FixPos = "Fix Pos";
        public const string RotationPeriod = "Rotation Period";
        public const string RotationScale = "Rotation Scale";
        public const string RotationFactors = "Rotation Factors";
        public const string RotationPhases = "Rotation Phases";
        public const string LogPeriod = "Log Period";
        public const string Host = "Host";
        public const string DestFiles = "Destination Files";
        public const string FilePrefix = "File Prefix";
        public const string ElevationMask = "Elevation Mask";

        public const string LogImp = "Implicit Management";
        public const string OldestRemove = "Oldest File Removal";
        public const string PushMode = "Push Mode";
        public const string RotationMode = "Rotation Mode";

        #endregion
    }
}
