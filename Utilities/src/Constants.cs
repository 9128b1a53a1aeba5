/*
 * Shared constants: the application-data folder name, the log subfolder, SQLite query and table
 * text for antennas and connections, and modem code lists.
 */
namespace Utilities
{
    public class Constants
    {
        public const string AppPath = "DRAVIRIX NET";

        /// <summary>
        /// Relative path with a Windows separator, placed under some base folder by the code that
        /// uses it.
        /// </summary>
        public const string LogPath = "DRAVIRIX NET\\Logs";

        #region SQLite connect data

        /// <summary>
        /// Same columns as AntennasSelectQuery, but sorted by Id.
        /// </summary>
        public const string AntennasOrderedSelectQuery = "Select Id, Radius, MeasurePointHeight from tab_Antennas ORDER BY Id";
        public const string AntennasSelectQuery = "Select Id, Radius, MeasurePointHeight from tab_Antennas";
        public const string AntennasTableName = "tab_Antennas";

        /// <summary>
        /// Format string; {0} receives the database file path through string.Format.
        /// </summary>
        public const string SqLiteConnectString = "Data Source={0};Version=3;";

        public const string ConnectionsTableName = "Connections";
        public const string ConnectionsSelectQuery = @"SELECT * FROM [Connections]";

        #endregion SQLite connect data
 
        #region Modem

        public static readonly string[] FhModem = { "41", "51", "80", "81", "82", "138" };
        public static readonly string UhfFhModem = "111";

        #endregion Modem
    }
}
