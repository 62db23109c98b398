/*
 * Gathers the database file name and the names of the SESSION, SETTINGS and RUNTIME tables and
 * their columns as shared strings, so every query can use the same spelling.
 */
namespace DBACommon.Logic.Database
{
    /// <summary>
    /// It has no access modifier, so the class is internal and only code in this assembly can read
    /// these names.
    /// </summary>
    class DatabaseConstants
    {
        public static readonly string DbaDatabaseName = "dba.db";
        public static readonly string SessionTableName = "SESSION";
        public static readonly string ColumnIp = "IP";
        public static readonly string ColumnLogin = "LOGIN";
        public static readonly string ColumnPassword = "PASSWORD";
        public static readonly string ColumnFtpLogin = "FTP_LOGIN";
        public static readonly string ColumnFtpPassword = "FTP_PASSWORD";
        public static readonly string ColumnUseSftp = "USE_SFTP";
        public static readonly string ColumnDataType = "DATA_TYPE";
        public static readonly string ColumnReconnectOnStartup = "RECONNECT_ON_STARTUP";
        public static readonly string ColumnSiteName = "SITE_NAME";
        public static readonly string SettingsTableName = "SETTINGS";
        public static readonly string ColumnKey = "KEY";
        public static readonly string ColumnValue = "VALUE";
        public static readonly string RuntimeTableName = "RUNTIME";
        /// <summary>
        /// The RUNTIME column names correspond by name to the values that IRuntimeDao gets and sets
        /// for each IP address.
        /// </summary>
        public static readonly string ColumnUncollectedFile = "UNCOLLECTED_FILE";
        public static readonly string ColumnLastSessionEndDate = "LAST_SESSION_END_DATE";

        public static readonly string ColumnLastReceivedCdrTime = "LAST_RECEIVED_CDR_TIME";
        public static readonly string ColumnLastReceivedTrfTime = "LAST_RECEIVED_TRF_TIME";
    }
}
