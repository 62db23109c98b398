using System;
using System.Collections.Generic;
using DBACommon.Logic.Model;
using System.Text;
using NLog;

namespace DBACommon.Logic.Database
{
    class SettingsDaoImpl : GenericDaoImpl, ISettingsDao
    {
        /// <summary>
        /// Settings are key/value rows. The keys are the names read by DbaConfiguration.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Same quote doubling as in the runtime DAO. A null value is written as an empty
            // literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Gets all settings.
        /// </summary>
        /// <returns>A list with all settings in database.</returns>
        public IDictionary<string, string> GetAllSettings()
        {
            // Dictionary.Add throws on a duplicate key, so two rows with the same key make loading
            // fail.
            var settings = new Dictionary<string, string>();

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT * FROM {0};", DatabaseConstants.SettingsTableName);

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // Iterate data.
            foreach (System.Data.DataRow row in queryResult.Rows)
            {
                // Database nulls come back as empty strings, not null.
                settings.Add(row[DatabaseConstants.ColumnKey].ToString(),
                    row[DatabaseConstants.ColumnValue].ToString());
            }

            // Log the operation.
            Log.Info(String.Format("GET all settings: {0} read.", settings.Count));

            return settings;
        }

        /// <summary>
        /// Gets setting by name.
        /// </summary>
        /// <returns>The setting value.</returns>
        public string GetSettingByName(string settingName)
        {
            // Unlike the runtime getters, a missing key yields null here, not an empty string.
            string value = null;

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            queryString.AppendFormat("SELECT {0} FROM {1} WHERE {2}='{3}';",
                DatabaseConstants.ColumnValue,
                DatabaseConstants.SettingsTableName,
                DatabaseConstants.ColumnKey,
                EscapeSql(settingName));

            // Execute query.
            System.Data.DataTable queryResult = ExecuteQuery(queryString.ToString());

            // If data was found return it.
            if (queryResult.Rows.Count > 0)
            {
                value = queryResult.Rows[0][DatabaseConstants.ColumnValue].ToString();
            }

            // Log the operation.
            Log.Info(String.Format("GET '{0}' setting: {1}", settingName, value));

            return value;
        }

        /// <summary>
        /// Sets/updates setting.
        /// </summary>
        public void SetSettingByName(string settingName, string settingValue)
        {
            // Log the operation.
            Log.Info(String.Format("UPDATE '{0}' setting: {1}", settingName, settingValue));

            // Prepare query string.
            StringBuilder queryString = new StringBuilder();
            // This is an update only. If the key does not exist, no row is affected, nothing is
            // inserted and no error is raised.
            queryString.AppendFormat("UPDATE {0} SET {1}='{2}' WHERE {3}='{4}';",
               DatabaseConstants.SettingsTableName,
               DatabaseConstants.ColumnValue,
               EscapeSql(settingValue),
               DatabaseConstants.ColumnKey,
               EscapeSql(settingName));

            // Execute query.
            ExecuteNonQuery(queryString.ToString());
        }
    }
}
