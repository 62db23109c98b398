using System;
using System.Text;
using DBACommon.Logic.Model;
using NLog;

namespace DBACommon.Logic.Database
{
    /// <summary>
    /// Implementation of RuntimeDao interface.
    /// </summary>
    class RuntimeDaoImpl : GenericDaoImpl, IRuntimeDao
    {
        /// <summary>
        /// Runtime rows are keyed by the device IP address, and every statement below matches on
        /// that column only.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubling single quotes keeps a value inside its quoted literal, e.g. O'Brien becomes
            // O''Brien. A null input stays null, and AppendFormat writes that as an empty string,
            // so the stored value becomes an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Gets uncollected trf file name for specified if adress.
        /// </summary>
        public string GetUncollectedFileName(string ipAddress)
        {
            // An empty string, not null, is returned when the device has no runtime row, so
            // callers cannot tell a missing row from a stored empty value.
            string uncollectedFileName = String.Empty;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT {0} FROM {1} WHERE {2}='{3}';",
                DatabaseConstants.ColumnUncollectedFile,
                DatabaseConstants.RuntimeTableName,
                DatabaseConstants.ColumnIp,
                EscapeSql(ipAddress));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                // Only the first matching row is read. If duplicate rows exist for one IP, the
                // rest are ignored. A database null becomes an empty string through ToString.
                uncollectedFileName = queryResult.Rows[0][DatabaseConstants.ColumnUncollectedFile].ToString();
            }

            // Log the operation.
            Log.Info(String.Format("GET uncollected file for '{0}': {1}", ipAddress, uncollectedFileName));

            return uncollectedFileName;
        }

        /// <summary>
        /// Sets uncollected trf file name for specified if adress.
        /// </summary>
        public void SetUncollectedFileName(string ipAddress, string uncollectedFileName)
        {
            // Insert/update runtime info.
            if (IsRuntimeDataExist(ipAddress))
            {
                // Update if exists.

                // Log the operation.
                Log.Info(String.Format("UPDATE uncollected file for '{0}': {1}", ipAddress, uncollectedFileName));

                // Perform the query.
                StringBuilder updateRunQuery = new StringBuilder();
                // The update touches only this one column and leaves the device's other runtime
                // columns as they are.
                updateRunQuery.AppendFormat("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnUncollectedFile,
                    EscapeSql(uncollectedFileName),
                    DatabaseConstants.ColumnIp,
                    EscapeSql(ipAddress));

                ExecuteNonQuery(updateRunQuery.ToString());
            }
            else
            {
                // Insert if not exists.

                // Log the operation.
                Log.Info(String.Format("ADD uncollected file for '{0}': {1}", ipAddress, uncollectedFileName));

                // Prepare runtime query.
                StringBuilder insertRunQuery = new StringBuilder();
                // The insert sets only the IP and this column. The other runtime columns get
                // whatever default the table defines. The existence check and the insert are
                // separate statements, so two concurrent callers may both insert.
                insertRunQuery.AppendFormat("INSERT INTO {0} ({1},{2}) VALUES('{3}','{4}');",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnIp,
                    DatabaseConstants.ColumnUncollectedFile,
                    EscapeSql(ipAddress),
                    EscapeSql(uncollectedFileName));

                // Execute query.
                ExecuteNonQuery(insertRunQuery.ToString());
            }
        }

        /// <summary>
        /// Deletes runtime data.
        /// </summary>
        public void DeleteRuntimeData(string ipAddress)
        {
            // Log the operation.
            Log.Info(String.Format("DELETE uncollected file for '{0}'", ipAddress));

            // Prepare query string.
            var queryString = new StringBuilder();
            // This removes the whole runtime row for the device, including all timestamps and not
            // only the uncollected file name that the log message mentions.
            queryString.AppendFormat("DELETE FROM {0} WHERE {1}='{2}';",
                 DatabaseConstants.RuntimeTableName,
                 DatabaseConstants.ColumnIp,
                 EscapeSql(ipAddress));

            // Execute query.
            ExecuteNonQuery(queryString.ToString());
        }

        /// <summary>
        /// Gets last session end date for specified if adress.
        /// </summary>
        public string GetLastSessionEndDate(string ipAddress)
        {
            // Same lookup pattern as the uncollected file name: an empty string means no row or no
            // value.
            string lastSessionEndDate = String.Empty;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT {0} FROM {1} WHERE {2}='{3}';",
                DatabaseConstants.ColumnLastSessionEndDate,
                DatabaseConstants.RuntimeTableName,
                DatabaseConstants.ColumnIp,
                EscapeSql(ipAddress));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                lastSessionEndDate = queryResult.Rows[0][DatabaseConstants.ColumnLastSessionEndDate].ToString();
            }

            // Log the operation.
            Log.Info(String.Format("GET last session end date for '{0}': {1}", ipAddress, lastSessionEndDate));

            return lastSessionEndDate;
        }

         /// <summary>
        /// Sets last session end date for specified if adress.
        /// </summary>
        public void SetLastSessionEndDate(string ipAddress, string lastSessionEndDate)
        {
            // Insert/update runtime info.
            if (IsRuntimeDataExist(ipAddress))
            {
                // Update if exists.

                // Log the operation.
                Log.Info(String.Format("UPDATE last session end date for '{0}': {1}", ipAddress, lastSessionEndDate));

                // Perform the query.
                StringBuilder updateRunQuery = new StringBuilder();
                // Only the last session end date column changes. The value is stored as the
                // caller's string, with no date parsing or format check here.
                updateRunQuery.AppendFormat("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnLastSessionEndDate,
                    EscapeSql(lastSessionEndDate),
                    DatabaseConstants.ColumnIp,
                    EscapeSql(ipAddress));

                ExecuteNonQuery(updateRunQuery.ToString());
            }
            else
            {
                // Insert if not exists.

                // Log the operation.
                Log.Info(String.Format("ADD last session end date for '{0}': {1}", ipAddress, lastSessionEndDate));

                // Prepare runtime query.
                StringBuilder insertRunQuery = new StringBuilder();
                // Creates the device row holding just this column when none exists yet.
                insertRunQuery.AppendFormat("INSERT INTO {0} ({1},{2}) VALUES('{3}','{4}');",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnIp,
                    DatabaseConstants.ColumnLastSessionEndDate,
                    EscapeSql(ipAddress),
                    EscapeSql(lastSessionEndDate));

                // Execute query.
                ExecuteNonQuery(insertRunQuery.ToString());
            }
        }

        /// <summary>
        /// Gets last received CDR file time for specified if adress.
        /// </summary>
        public string GetLastReceivedCdrTime(string ipAddress)
        {
            // The time is returned as stored text, and an empty string means nothing was recorded.
            string lastReceivedCdrTime = String.Empty;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT {0} FROM {1} WHERE {2}='{3}';",
                DatabaseConstants.ColumnLastReceivedCdrTime,
                DatabaseConstants.RuntimeTableName,
                DatabaseConstants.ColumnIp,
                EscapeSql(ipAddress));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                lastReceivedCdrTime = queryResult.Rows[0][DatabaseConstants.ColumnLastReceivedCdrTime].ToString();
            }

            // Log the operation.
            Log.Info(String.Format("GET last received CDR time for '{0}': {1}", ipAddress, lastReceivedCdrTime));

            return lastReceivedCdrTime;
        }

        /// <summary>
        /// Sets last received CDR file time for specified if adress.
        /// </summary>
        public void SetLastReceivedCdrTime(string ipAddress, string lastReceivedCdrTime)
        {
            // Insert/update runtime info.
            if (IsRuntimeDataExist(ipAddress))
            {
                // Update if exists.

                // Log the operation.
                Log.Info(String.Format("UPDATE last received CDR time '{0}': {1}", ipAddress, lastReceivedCdrTime));

                // Perform the query.
                StringBuilder updateRunQuery = new StringBuilder();
                // Only the CDR time column is overwritten, and the caller's string is kept
                // verbatim.
                updateRunQuery.AppendFormat("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnLastReceivedCdrTime,
                    EscapeSql(lastReceivedCdrTime),
                    DatabaseConstants.ColumnIp,
                    EscapeSql(ipAddress));

                ExecuteNonQuery(updateRunQuery.ToString());
            }
            else
            {
                // Insert if not exists.

                // Log the operation.
                Log.Info(String.Format("ADD last received CDR time '{0}': {1}", ipAddress, lastReceivedCdrTime));

                // Prepare runtime query.
                StringBuilder insertRunQuery = new StringBuilder();
                // The first write for a device creates its runtime row with only the CDR time
                // filled.
                insertRunQuery.AppendFormat("INSERT INTO {0} ({1},{2}) VALUES('{3}','{4}');",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnIp,
                    DatabaseConstants.ColumnLastReceivedCdrTime,
                    EscapeSql(ipAddress),
                    EscapeSql(lastReceivedCdrTime));

                // Execute query.
                ExecuteNonQuery(insertRunQuery.ToString());
            }
        }

        /// <summary>
        /// Gets last received TRF file time for specified if adress.
        /// </summary>
        public string GetLastReceivedTrfTime(string ipAddress)
        {
            // The time is returned as stored text, and an empty string means nothing was recorded.
            string lastReceivedTrfTime = String.Empty;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT {0} FROM {1} WHERE {2}='{3}';",
                DatabaseConstants.ColumnLastReceivedTrfTime,
                DatabaseConstants.RuntimeTableName,
                DatabaseConstants.ColumnIp,
                EscapeSql(ipAddress));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                lastReceivedTrfTime = queryResult.Rows[0][DatabaseConstants.ColumnLastReceivedTrfTime].ToString();
            }

            // Log the operation.
            Log.Info(String.Format("GET last received TRF time for '{0}': {1}", ipAddress, lastReceivedTrfTime));

            return lastReceivedTrfTime;
        }

        /// <summary>
        /// Sets last received TRF file time for specified if adress.
        /// </summary>
        public void SetLastReceivedTrfTime(string ipAddress, string lastReceivedTrfTime)
        {
            // Insert/update runtime info.
            if (IsRuntimeDataExist(ipAddress))
            {
                // Update if exists.

                // Log the operation.
                Log.Info(String.Format("UPDATE last received TRF time '{0}': {1}", ipAddress, lastReceivedTrfTime));

                // Perform the query.
                StringBuilder updateRunQuery = new StringBuilder();
                // Only the TRF time column is overwritten, and the caller's string is kept
                // verbatim.
                updateRunQuery.AppendFormat("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnLastReceivedTrfTime,
                    EscapeSql(lastReceivedTrfTime),
                    DatabaseConstants.ColumnIp,
                    EscapeSql(ipAddress));

                ExecuteNonQuery(updateRunQuery.ToString());
            }
            else
            {
                // Insert if not exists.

                // Log the operation.
                Log.Info(String.Format("ADD last received TRF time '{0}': {1}", ipAddress, lastReceivedTrfTime));

                // Prepare runtime query.
                StringBuilder insertRunQuery = new StringBuilder();
                // The first write for a device creates its runtime row with only the TRF time
                // filled.
                insertRunQuery.AppendFormat("INSERT INTO {0} ({1},{2}) VALUES('{3}','{4}');",
                    DatabaseConstants.RuntimeTableName,
                    DatabaseConstants.ColumnIp,
                    DatabaseConstants.ColumnLastReceivedTrfTime,
                    EscapeSql(ipAddress),
                    EscapeSql(lastReceivedTrfTime));

                // Execute query.
                ExecuteNonQuery(insertRunQuery.ToString());
            }
        }

        /// <summary>
        /// Checks for runtime data existance.
        /// </summary>
        public bool IsRuntimeDataExist(string ipAddress)
        {
            // Every setter depends on this check to choose between update and insert, and it needs
            // a full query round trip each time.
            bool exists = false;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            // This selects every column, although only the row count is used.
            queryString.AppendFormat("SELECT * FROM {0} WHERE {1}='{2}';",
                DatabaseConstants.RuntimeTableName,
                DatabaseConstants.ColumnIp,
                EscapeSql(ipAddress));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                exists = true;
            }

            // Log the operation.
            Log.Debug(String.Format("Does runtime data exists for '{0}': {1}", ipAddress, exists));

            return exists;
        }
    }
}
