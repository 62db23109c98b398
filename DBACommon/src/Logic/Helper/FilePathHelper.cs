/*
 * Builds per-session folder paths as strings made of the IP address, a path delimiter and one root
 * folder name, with an optional trailing delimiter. There are five path kinds: backup, restored
 * data, session data, temporary and cut-over. Each kind has a string overload that builds the path
 * and a SessionData overload that forwards the session's IpAddress. Nothing here touches the file
 * system, so callers decide what the returned relative path is resolved against.
 */
using System.Text;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Model;

namespace DBACommon.Logic.Helper
{
    public static class FilePathHelper
    {
        /// <summary>
        /// Forwards sessionData.IpAddress, so a null sessionData throws NullReferenceException.
        /// </summary>
        public static string GetSessionBackupFilesPath(SessionData sessionData, bool addTrailingPathDelimiter)
        {
            return GetSessionBackupFilesPath(sessionData.IpAddress, addTrailingPathDelimiter);
        }

        public static string GetSessionBackupFilesPath(string ipAddress, bool addTrailingPathDelimiter)
        {
            StringBuilder backupFilesPath = new StringBuilder();
            backupFilesPath.Append(ipAddress).Append(DbaConstants.PathDelimiter);
            backupFilesPath.Append(DbaConstants.SessionBackupRoot);
            // Pass true when a file name will be appended directly onto the result.
            if (addTrailingPathDelimiter)
            {
                backupFilesPath.Append(DbaConstants.PathDelimiter);
            }

            return backupFilesPath.ToString();
        }

        /// <summary>
        /// Same shape as the backup path, with SessionRestoredDataRoot as the last folder.
        /// </summary>
        public static string GetRestoredFilesPath(string ipAddress, bool addTrailingPathDelimiter)
        {
            StringBuilder restoredFilesPath = new StringBuilder();
            restoredFilesPath.Append(ipAddress).Append(DbaConstants.PathDelimiter);
            restoredFilesPath.Append(DbaConstants.SessionRestoredDataRoot);
            if (addTrailingPathDelimiter)
            {
                restoredFilesPath.Append(DbaConstants.PathDelimiter);
            }

            return restoredFilesPath.ToString();
        }

        public static string GetRestoredFilesPath(SessionData sessionData, bool addTrailingPathDelimiter)
        {
            return GetRestoredFilesPath(sessionData.IpAddress, addTrailingPathDelimiter);
        }

        /// <summary>
        /// Same shape, ending in SessionDataRoot.
        /// </summary>
        public static string GetSessionFilePath(string ipAddress, bool addTrailingPathDelimiter)
        {
            StringBuilder sessionFilePath = new StringBuilder();
            sessionFilePath.Append(ipAddress).Append(DbaConstants.PathDelimiter);
            sessionFilePath.Append(DbaConstants.SessionDataRoot);
            if (addTrailingPathDelimiter)
            {
                sessionFilePath.Append(DbaConstants.PathDelimiter);
            }

            return sessionFilePath.ToString();
        }

        public static string GetSessionFilePath(SessionData sessionData, bool addTrailingPathDelimiter)
        {
            return GetSessionFilePath(sessionData.IpAddress, addTrailingPathDelimiter);
        }

        /// <summary>
        /// Same shape, ending in SessionTempRoot.
        /// </summary>
        public static string GetSessionTempFilePath(string ipAddress, bool addTrailingPathDelimiter)
        {
            StringBuilder sessionTempFilePath = new StringBuilder();
            sessionTempFilePath.Append(ipAddress).Append(DbaConstants.PathDelimiter);
            sessionTempFilePath.Append(DbaConstants.SessionTempRoot);
            if (addTrailingPathDelimiter)
            {
                sessionTempFilePath.Append(DbaConstants.PathDelimiter);
            }

            return sessionTempFilePath.ToString();
        }

        public static string GetSessionTempFilePath(SessionData sessionData, bool addTrailingPathDelimiter)
        {
            return GetSessionTempFilePath(sessionData.IpAddress, addTrailingPathDelimiter);
        }

        /// <summary>
        /// Same shape, ending in SessionCutOverRoot.
        /// </summary>
        public static string GetSessionCutOverFilePath(string ipAddress, bool addTrailingPathDelimiter)
        {
            StringBuilder sessionCutOverFilePath = new StringBuilder();
            sessionCutOverFilePath.Append(ipAddress).Append(DbaConstants.PathDelimiter);
            sessionCutOverFilePath.Append(DbaConstants.SessionCutOverRoot);
            if (addTrailingPathDelimiter)
            {
                sessionCutOverFilePath.Append(DbaConstants.PathDelimiter);
            }

            return sessionCutOverFilePath.ToString();
        }

        public static string GetSessionCutOverFilePath(SessionData sessionData, bool addTrailingPathDelimiter)
        {
            return GetSessionCutOverFilePath(sessionData.IpAddress, addTrailingPathDelimiter);
        }
    }
}
