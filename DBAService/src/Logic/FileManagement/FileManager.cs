/*
 * Moves a session's data files into a cutover directory under names built from fixed timestamps.
 * During a merge it also moves restored CDR and TRF files there, unless they are older than the
 * session's last end date, in which case they go to a per-minute junk directory. The last end date
 * is read once in the constructor and shared by every later age check. FilesCutoverOnMerge drives
 * the merge path: current files are renamed first, then restored files are sorted, checked with
 * IsRestoredFileOutdated and moved. Lookup, parse and junk-move failures are logged rather than
 * thrown, and a missing date means no restored file is judged outdated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Database;
using NLog;

namespace DBAService.Logic.FileManagement
{
    ///<summary>
    /// File management, intended to perform all file mangement operations.
    ///</summary>
    class FileManager
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        // Session identifier
        public string SessionIp { get; set; }

        // Last session end date_time
        private string LastSessionEndDate { get; set; }

        /// <summary>
        /// Loads the last session end date right away, so each instance holds one snapshot of it; a
        /// date that changes in storage later is seen only by a new instance.
        /// </summary>
        public FileManager(string sessionIp)
        {
            SessionIp = sessionIp;
            Initialize();
        }

        ///<summary>
        /// Initialization method.
        ///</summary>
        private void Initialize()
        {
            // Reset before the lookup so that a failing DAO call leaves the field null, which
            // IsRestoredFileOutdated treats as no date and so junks nothing.
            LastSessionEndDate = null;
            try
            {
                LastSessionEndDate = DaoFactory.GetRuntimeDao().GetLastSessionEndDate(SessionIp);
                // An empty string is folded into null so later checks deal with a single unset
                // state.
                if (LastSessionEndDate == null || string.Empty.Equals(LastSessionEndDate))
                {
                    Log.Warn(string.Format("Last session end date is not set for session: {0}", SessionIp));
                    LastSessionEndDate = null;
                }
                else
                {
                    Log.Info(string.Format("Last session end date: {0}", LastSessionEndDate));
                }                   
            }
            catch (Exception ex)
            {
                Log.ErrorException("Unknown error during last session end date retrieve: ", ex);
            }
        }

        /// <summary>
        /// Performs files cut-over on session start
        /// </summary>
        public void FilesCutoverOnSessionStart()
        {
            // With no session directory there is nothing to cut over, and returning here keeps
            // Directory.GetFiles from throwing DirectoryNotFoundException.
            if (!Directory.Exists(FilePathHelper.GetSessionFilePath(SessionIp, false))) return;

            string[] currentFiles = Directory.GetFiles(FilePathHelper.GetSessionFilePath(SessionIp, false), DbaConstants.CurrentFilesSearchPattern);
            Log.Info(string.Format("Start current files cut over: {0} files found", currentFiles.Length));

            foreach (string file in currentFiles)
            {
                FileMgmtUtils.SafeFileMove(FileLockHelper.GetExistingMutex(SessionIp), file, GetCutoverFileName(file));
            }
        }

        /// <summary>
        /// Performs files cut-over on merge
        /// </summary>
        public void FilesCutoverOnMerge()
        {
            string cutOverDirectory = FilePathHelper.GetSessionCutOverFilePath(SessionIp, true);
            // Unlike FilesCutoverOnSessionStart there is no existence check here, so a missing
            // session directory makes Directory.GetFiles throw out of this method before any file
            // is moved.
            string[] currentFiles = Directory.GetFiles(FilePathHelper.GetSessionFilePath(SessionIp, false), DbaConstants.CurrentFilesSearchPattern);
            // The junk directory name ends in a stamp down to the minute; it is only computed here
            // and is created by MoveFileToJunkDirectory on the first outdated file, so a merge
            // with no old files creates no directory.
            string junkDirectoryPath = string.Format("{0}{1}{2:yyyy.MM.dd.HH.mm}", FilePathHelper.GetSessionTempFilePath(SessionIp, true), "junk_", DateTime.Now);
            Log.Info(string.Format("Start current files cutover - {0} files found:", currentFiles.Length));
            PrintFileListToLog(currentFiles);
            foreach (string file in currentFiles)
            {
                FileMgmtUtils.SafeFileMove(FileLockHelper.GetExistingMutex(SessionIp), file, GetCutoverFileNameFutureDate(file));                    
            }

            // Move some restored files from "restore" directory
            var restoredFiles = new List<string>(Directory.GetFiles(FilePathHelper.GetRestoredFilesPath(SessionIp, false)));
            restoredFiles.Sort(new DataFileNameComparator());

            Log.Info(string.Format("Start restored files cut over - {0} files found: ", restoredFiles.Count));
            PrintFileListToLog(restoredFiles);

            foreach (string file in restoredFiles)
            {
                // Contains matches the extension constant anywhere in the full path, not only at
                // its end; files matching neither are left in the restore directory by this
                // method.
                bool cdrFile = file.Contains(DbaConstants.CallServerCdrFileExt);
                bool trfFile = file.Contains(DbaConstants.CallServerTrfFileExt);

                Log.Info(string.Format("Processing restored file: {0}", file));
                if (cdrFile || trfFile)
                {
                    // If the path has no delimiter, LastIndexOf returns -1 and the whole string
                    // becomes the name.
                    string fileName = file.Substring(file.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1);
                    if (IsRestoredFileOutdated(fileName))
                    {
                        MoveFileToJunkDirectory(file, junkDirectoryPath);
                    }
                    else
                    {
                        string finalFile = cutOverDirectory + fileName;
                        Log.Info(string.Format("Moving file: '{0}' -> '{1}'", file, finalFile));
                        // An existing cutover file is never overwritten; the restored file stays
                        // where it was and only an error is logged.
                        if (!File.Exists(finalFile))
                        {
                            File.Move(file, finalFile);
                        }
                        else
                        {
                            Log.Error(string.Format("File '{0}' already exists, can't move", finalFile));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints files to NLog.
        /// </summary>
        /// <param name="fileList">File list</param>
        private void PrintFileListToLog(IEnumerable<string> fileList)
        {

            var fileNames = new System.Text.StringBuilder();
            foreach (string name in fileList)
                fileNames.AppendLine(name);
            Log.Info(fileNames.ToString());
        }

        /// <summary>
        /// Checks if the date of the file is older than the last session end date.
        /// </summary>
        /// <param name="restoredFileName">file name</param>
        /// <returns>true if the file is too old</returns>
        public bool IsRestoredFileOutdated(string restoredFileName)
        {
            // Starts as false, so an unset date or any parse error keeps the file instead of
            // junking it.
            bool result = false;

            try
            {
                if (LastSessionEndDate == null || String.Empty.Equals(LastSessionEndDate))
                {
                    Log.Warn(string.Format("Last session end date is not set for session: {0}", SessionIp));
                }
                else
                {  
                    // The stored end date goes through the same file-name date parser as the
                    // restored file's name, so it is parsed as if it were a file name.
                    DateTime sessionEnd = FileMgmtUtils.GetFileDateFromFileName(LastSessionEndDate);
                    DateTime fileDate = FileMgmtUtils.GetFileDateFromFileName(restoredFileName);
                    // Only strictly older files count as outdated; a file whose date equals the
                    // session end is kept.
                    if (sessionEnd > fileDate)
                    {
                        result = true;
                    }
                    Log.Info(string.Format("Checking file '{0}' age against last session end date '{1:MMddHHmm}': {2}",
                        restoredFileName, sessionEnd, result ? "too old" : "ok"));
                }
            }
            catch (Exception ex)
            {
                Log.ErrorException("Unknown error during file outdated check: ", ex);
            }

            return result;
        }

        /// <summary>
        /// Moves file from the restore to the junk directory
        /// </summary>
        /// <param name="originalFile">File to move</param>
        /// <param name="junkDirectoryPath">The junk directory path</param>
        public void MoveFileToJunkDirectory(string originalFile, string junkDirectoryPath)
        {
            Log.Warn(string.Format("File '{0}' is too old, skipped during merge", originalFile));
            try
            {
                string fileName = originalFile.Substring(originalFile.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1);
                if (!Directory.Exists(junkDirectoryPath))
                    Directory.CreateDirectory(junkDirectoryPath);

                // The junk path is built without a trailing delimiter, so one is inserted here,
                // whereas the cutover path is joined to the name directly.
                string finalFile = junkDirectoryPath + DbaConstants.PathDelimiter + fileName;
                Log.Info(string.Format("Moving file: {0} -> {1}", originalFile, finalFile));
                // As with the cutover move, an existing target is kept and the source stays in the
                // restore directory; any IO failure is logged and swallowed so the caller's loop
                // continues.
                if (!File.Exists(finalFile))
                {
                    File.Move(originalFile, finalFile);
                }
                else
                {
                    Log.Warn(string.Format("File '{0}' already exists, can't move", finalFile));
                }
            }
            catch (Exception ex)
            {
                Log.ErrorException(string.Format("Move to junk directory failed: {0}", originalFile), ex);
            }                
        }

        ///<summary>
        /// Returns string representing new file name and path, based on the specified name.
        ///</summary>
        public string GetCutoverFileName(string originalFileName)
        {
            string cutOverDirectory = FilePathHelper.GetSessionCutOverFilePath(SessionIp, true);
            // The extension is the text after the last dot; with no dot, LastIndexOf gives -1 and
            // the whole original name becomes the extension.
            string fileExt = originalFileName.Substring(originalFileName.LastIndexOf('.') + 1);
            // Fixed at the first day of the current year at 00:01, so under MMddHHmm the name is
            // always 01010001 plus the extension, whatever the original name was.
            var fileTime = new DateTime(DateTime.Now.Year, 1, 1, 0, 1, 0);
            return String.Format("{0}{1:MMddHHmm}.{2}", cutOverDirectory, fileTime, fileExt);
        }

        ///<summary>
        /// Returns string representing new file name and path, based on the specified name.
        ///</summary>
        public string GetCutoverFileNameFutureDate(string originalFileName)
        {
            // Only month, day, hour and minute reach the name, so this yields 12312359 plus the
            // extension; the year never appears.
            var futureDate = new DateTime(2099, 12, 31, 23, 59, 0);
            string cutOverDirectory = FilePathHelper.GetSessionCutOverFilePath(SessionIp, true);
            string fileExt = originalFileName.Substring(originalFileName.LastIndexOf('.') + 1);
            return String.Format("{0}{1:MMddHHmm}.{2}", cutOverDirectory, futureDate, fileExt);
        }
    }
}
