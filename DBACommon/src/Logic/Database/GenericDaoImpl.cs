/*
 * Base class for the SQLite data access classes. Every statement opens its own connection to the
 * DBA database, runs, and closes that connection in a finally block, so calls share no connection.
 * Non-queries log failures and rethrow them. Queries log failures and return whatever table was
 * loaded, so a caller of ExecuteQuery never sees a database error and gets an empty or partial
 * table instead.
 */
using System.Data;
using System.Data.SQLite;
using NLog;

namespace DBACommon.Logic.Database
{
    internal abstract class GenericDaoImpl
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns a connection that is already open. The caller owns it and closes it through
        /// CloseConnection, as both execute methods do.
        /// </summary>
        public SQLiteConnection OpenConnection()
        {
            Log.Debug("Opening DB connection");
            var connection = new SQLiteConnection("Data Source=" + DatabaseConstants.DbaDatabaseName);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Accepts null because the execute methods call it from finally even when OpenConnection
        /// threw before the variable was assigned.
        /// </summary>
        public void CloseConnection(SQLiteConnection connection)
        {
            Log.Debug("Closing DB connection");
            if (connection != null)
            {
                connection.Close();
            }
        }

        public void ExecuteNonQuery(string sqlStatement)
        {
            ExecuteNonQuery(sqlStatement, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Parameters are bound by name, so each placeholder in sqlStatement needs a matching
        /// SQLiteParameter. The affected-row count is discarded, so an UPDATE or DELETE that
        /// matches nothing still succeeds without error.
        /// </summary>
        public void ExecuteNonQuery(string sqlStatement, SQLiteParameter[] parameters)
        {
            Log.Info(string.Format("Executing non query: [{0}]", sqlStatement));
            SQLiteConnection connection = null;
            try
            {
                connection = OpenConnection();
                var command = new SQLiteCommand(connection) { CommandText = sqlStatement };
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
            catch (SQLiteException e)
            {
                Log.ErrorException("Executing non query failure : ", e);
                // Rethrown after logging, unlike in ExecuteQuery, so write failures reach the
                // caller while the finally block still closes the connection.
                throw;
            }
            catch (System.SystemException e)
            {
                Log.ErrorException("Unknown exception during executing non query ", e);
                throw;
            }
            finally
            {
                Log.Debug(string.Format("Try to close connection for non query: [{0}]", sqlStatement));
                CloseConnection(connection);
            }
        }

        public DataTable ExecuteQuery(string sqlStatement)
        {
            return ExecuteQuery(sqlStatement, new SQLiteParameter[0]);
        }

        public DataTable ExecuteQuery(string sqlStatement, SQLiteParameter[] parameters)
        {
            Log.Info(string.Format("Executing query: [{0}]", sqlStatement));
            SQLiteConnection connection = null;
            // Created before the try so it can be returned even when opening or reading fails.
            var result = new DataTable();
            SQLiteDataReader reader = null;
            try
            {
                connection = OpenConnection();
                var command = new SQLiteCommand(connection) { CommandText = sqlStatement };
                command.Parameters.AddRange(parameters);
                reader = command.ExecuteReader();
                result.Load(reader);
            }
            catch (SQLiteException e)
            {
                // The error is swallowed and the method goes on to return the table as loaded so
                // far, which is empty when the failure came before Load.
                Log.ErrorException("Executing query failure : ", e);
            }
            catch (System.SystemException e)
            {
                Log.ErrorException("Unknown exception during executing query ", e);
            }
            finally
            {
                Log.Debug(string.Format("Try to close connection for query: [{0}]", sqlStatement));
                if (reader != null)
                {
                    reader.Close();
                }
                CloseConnection(connection);
            }
            return result;
        }
    }
}
