/*
 * Shared fixed strings: short command-line switches, file extensions and names, report names, and
 * folder names under the application data path.
 */
using System;

namespace Controllers
{
	public class Constants
	{
        public Constants()
        {
		}
		
		/// <summary>
		/// These are writable static fields rather than constants, so code can reassign them at run
		/// time.
		/// </summary>
		static public String RTAddress = "-r";
		static public String RTDir = "-d";
		static public String RTTimespan = "-t";
		static public String RTPrefix = "-p";
		static public String RTIntrval = "-s";
		static public String RTTimeout = "-w";
		static public String RTRinex = "-e";
		static public String RTMessageOutput = "-m";
		static public String TelnerenExtension = ".telneren";
		static public String Rtcm3Extension = ".rtcm3";
		static public String RealTimeLogger = "RealTimeLogger";
		static public String RinexCmd = "rinex.cmd";

        public const string AppPath = "DRAVIRIX NET";
        public const string LevelsCalibReportPath = "Levels";
        public const string CompassCalibReportPath = "Compass";
        public const string GyroCalibReportPath = "Gyro";
        public const string ImuCalibReportPath = "Imu";
        public const string PrmReport = "prm_report";
        public const string PdfCompassReport = "CompassReport";
        public const string PdfLevelsReport = "LevelsReport";
        public const string PdfGyroReport = "GyroReport";
        public const string PdfImuReport = "ImuReport";
        /// <summary>
        /// Joined with a literal backslash. CommandReplyFileLogger combines LogPath with
        /// ApplicationData, and Config.CalibTestFolder combines AppPath the same way.
        /// </summary>
        public const string LogPath = AppPath + "\\Logs";
        public const string ConfDiffPath = AppPath + "\\ConfDiff";
    }
}
