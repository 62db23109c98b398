/*
 * Stores and reads DBA sessions in one SQLite table keyed by IP address, mapping each row to a
 * SessionData and back. Reads go through the inherited ExecuteQuery and then
 * ConvertDataTableToSessionDataList. Writes build parameterized INSERT, UPDATE and DELETE
 * statements and run them through ExecuteNonQuery, so a failed read yields an empty result while a
 * failed write throws. Boolean flags are kept as integer columns holding 1 or 0.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using DBACommon.Logic.Model;
using NLog;

namespace DBACommon.Logic.Database
{
    internal class SessionDaoImpl : GenericDaoImpl, ISessionDao
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps rows to SessionData objects in table order, and an empty table gives an empty list.
        /// Each cast requires the cell to hold exactly the cast type, so a DBNull or differently
        /// typed cell throws InvalidCastException. A flag becomes true only when the stored integer
        /// equals 1.
        /// </summary>
        public List<SessionData> ConvertDataTableToSessionDataList(DataTable table)
        {
            var result = new List<SessionData>();
            foreach (DataRow row in table.Rows)
            {
                // The data type goes through ToString and ushort.Parse, so any numeric storage
                // works as long as the value lies between 0 and 65535. The argument order matches
                // the positional INSERT in AddSession.
                var session = new SessionData((string)row[DatabaseConstants.ColumnIp],
                                 (string)row[DatabaseConstants.ColumnLogin],
                                 (string)row[DatabaseConstants.ColumnPassword],
                                 (string)row[DatabaseConstants.ColumnFtpLogin],
                                 (string)row[DatabaseConstants.ColumnFtpPassword],
                                 (int)row[DatabaseConstants.ColumnUseSftp] == 1,
                                 ushort.Parse(row[DatabaseConstants.ColumnDataType].ToString()),
                                 (int)row[DatabaseConstants.ColumnReconnectOnStartup] == 1,
                                 (string)row[DatabaseConstants.ColumnSiteName]);
                result.Add(session);
            }

            return result;
        }

        public List<SessionData> GetAllSessions()
        {
            Log.Info("Get list of all sessions");
            string sqlStatement = string.Format("SELECT * FROM {0};", DatabaseConstants.SessionTableName);
            DataTable table = ExecuteQuery(sqlStatement);
            // Because ExecuteQuery swallows errors, a failed read returns an empty list rather
            // than throwing.
            return ConvertDataTableToSessionDataList(table);
        }

        public List<SessionData> GetReconnectedSessions()
        {
            Log.Info("Get list of reconnected sessions");
            // Selects only rows whose reconnect-on-startup flag was stored as 1 by AddSession or
            // UpdateSession.
            string sqlStatement = string.Format("SELECT * FROM {0} WHERE {1}=1;", DatabaseConstants.SessionTableName,
                                                DatabaseConstants.ColumnReconnectOnStartup);
            DataTable table = ExecuteQuery(sqlStatement);
            return ConvertDataTableToSessionDataList(table);
        }

        /// <summary>
        /// Returns null when no row has the given IP. If several rows match, the first one read is
        /// returned.
        /// </summary>
        public SessionData GetSessionByIp(string ipAddress)
        {
            SessionData result = null;
            var sqlStatement = new StringBuilder();
            sqlStatement.AppendFormat("SELECT * FROM {0} WHERE {1}=@ip;", DatabaseConstants.SessionTableName,
                                      DatabaseConstants.ColumnIp);
            // The IP is bound as a parameter rather than spliced into the SQL text.
            DataTable dataTable = ExecuteQuery(sqlStatement.ToString(),
                                               new[] { new SQLiteParameter("@ip", ipAddress) });
            if (dataTable.Rows.Count > 0)
            {
                result = ConvertDataTableToSessionDataList(dataTable)[0];
            }
            return result;
        }

        public void AddSession(SessionData session)
        {
            Log.Info("Add session: " + session);
            var sqlStatement = new StringBuilder();
            // VALUES lists no column names, so the nine placeholders must follow the table's
            // column order: ip, login, password, FTP login, FTP password, SFTP flag, data type,
            // reconnect flag, site name. Adding or reordering a column means changing this list
            // and the parameter array together.
            sqlStatement.AppendFormat("INSERT INTO {0} VALUES(", DatabaseConstants.SessionTableName);
            sqlStatement.Append("@ip");
            sqlStatement.Append(",@login");
            sqlStatement.Append(",@password");
            sqlStatement.Append(",@ftpLogin");
            sqlStatement.Append(",@ftpPassword");
            sqlStatement.Append(",@useSftp");
            sqlStatement.Append(",@dataType");
            sqlStatement.Append(",@reconnect");
            sqlStatement.Append(",@siteName");
            sqlStatement.Append(");");
            // Booleans are written as 1 or 0. For example, IsSftp true stores 1, which
            // ConvertDataTableToSessionDataList reads back as true.
            ExecuteNonQuery(sqlStatement.ToString(), new[]
                {
                    new SQLiteParameter("@ip", session.IpAddress),
                    new SQLiteParameter("@login", session.Login),
                    new SQLiteParameter("@password", session.Password),
                    new SQLiteParameter("@ftpLogin", session.FtpLogin),
                    new SQLiteParameter("@ftpPassword", session.FtpPassword),
                    new SQLiteParameter("@useSftp", session.IsSftp ? 1 : 0),
                    new SQLiteParameter("@dataType", session.DataType),
                    new SQLiteParameter("@reconnect", session.Reconnect ? 1 : 0),
                    new SQLiteParameter("@siteName", session.SiteName)
                });
        }

        /// <summary>
        /// Only the session's IP address is used and its other fields are ignored. Deleting an IP
        /// that is not stored affects no rows and raises no error.
        /// </summary>
        public void DeleteSession(SessionData session)
        {
            Log.Info("Deleting session: " + session);
            var sqlStatement = new StringBuilder();
            sqlStatement.AppendFormat("DELETE FROM {0} WHERE {1}=@ip;", DatabaseConstants.SessionTableName,
                                      DatabaseConstants.ColumnIp);
            ExecuteNonQuery(sqlStatement.ToString(), new[] { new SQLiteParameter("@ip", session.IpAddress) });
        }

        /// <summary>
        /// Rewrites every stored field except the data type for the row whose IP matches
        /// session.IpAddress. The IP itself cannot be changed this way, and when no row matches,
        /// nothing is written and no error is raised.
        /// </summary>
        public void UpdateSession(SessionData session)
        {
            Log.Info("Updating session in database: " + session);
            var sqlStatement = new StringBuilder();
            sqlStatement.AppendFormat("UPDATE {0} SET", DatabaseConstants.SessionTableName);
            sqlStatement.AppendFormat(" {0}=@login", DatabaseConstants.ColumnLogin);
            sqlStatement.AppendFormat(", {0}=@password", DatabaseConstants.ColumnPassword);
            sqlStatement.AppendFormat(", {0}=@ftpLogin", DatabaseConstants.ColumnFtpLogin);
            sqlStatement.AppendFormat(", {0}=@ftpPassword", DatabaseConstants.ColumnFtpPassword);
            sqlStatement.AppendFormat(", {0}=@useSftp", DatabaseConstants.ColumnUseSftp);
            sqlStatement.AppendFormat(", {0}=@reconnect", DatabaseConstants.ColumnReconnectOnStartup);
            sqlStatement.AppendFormat(", {0}=@siteName", DatabaseConstants.ColumnSiteName);
            sqlStatement.AppendFormat(" WHERE {0}=@ip;", DatabaseConstants.ColumnIp);
            ExecuteNonQuery(sqlStatement.ToString(), new[]
                {
                    new SQLiteParameter("@login", session.Login),
                    new SQLiteParameter("@password", session.Password),
                    new SQLiteParameter("@ftpLogin", session.FtpLogin),
                    new SQLiteParameter("@ftpPassword", session.FtpPassword),
                    new SQLiteParameter("@useSftp", session.IsSftp ? 1 : 0),
                    new SQLiteParameter("@reconnect", session.Reconnect ? 1 : 0),
                    new SQLiteParameter("@siteName", session.SiteName),
                    new SQLiteParameter("@ip", session.IpAddress)
                });
        }
    }
}
