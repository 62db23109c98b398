using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using NLog;
using Quartz;
using DBAService.Logic.FileManagement;
using DBACommon.Logic.Helper;

namespace DBAService.Logic.Scheduler
{
    ///<summary>
    /// Data file management job
    ///</summary>
    [DisallowConcurrentExecution]
    class FileMgmtQuartzJob : IJob
    {
        // Logger
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        // Session identifier
        public string SessionIp { get; set; }

        // The full path to the specified session temporary directory
        public string CutoverDirectory { get; set; }

        // Utility class instance
        private FileManager FileManager { get; set; }

        // The size of merge buffer
        private const int MaxMergeBufferSize = 64000;

        /// <summary>
        /// Performs the job
        /// </summary>
        /// <param name="context">execution context</param>
        public Task Execute(IJobExecutionContext context)
        {
            // Each run reads the session from the job data, so one job class serves several
            // sessions.
            SessionIp = context.JobDetail.JobDataMap[DbaConstants.MergeJobParameterName].ToString();
            // A fresh FileManager per run reloads the last session end date from the database
            // every time.
            FileManager = new FileManager(SessionIp);
            CutoverDirectory = FilePathHelper.GetSessionCutOverFilePath(SessionIp, true);
            Log.Info(string.Format("Starting file management job, temp storage is '{0}'", CutoverDirectory));
            try
            {                       
                ManageDataFiles();
            }
            catch (Exception ex)
            {
                Log.ErrorException("Unknown exception during merge: ", ex);
            }
            finally 
            {
                // Cleanup runs even when the merge throws; cut-over files not yet merged are
                // deleted here and lost.
                MergeDataCleanup();
                RestoredDataCleanup();
                BackupDirectoryCleanup();
                Log.Info("File management job finished");
            }                          
            return Task.CompletedTask;
        }

        /// <summary>
        /// Cleans up merge data
        /// </summary>
        public void MergeDataCleanup()
        {
            Log.Info("File management job cleanup: deleting merge data...");
            try
            {
                // Deletes every file in the cut-over directory regardless of type.
                var toDelete = Directory.GetFiles(CutoverDirectory);
                foreach (var t in toDelete)
                {
                    Log.Info("Deleting file: " + t);
                    File.Delete(t);
                }
            }
            catch (Exception ex)
            {
                Log.WarnException("Unknown error during merge data cleanup: ", ex);
            }
        }

        /// <summary>
        /// Cleans up restored data
        /// </summary>
        public void RestoredDataCleanup()
        {
            Log.Info("File management job cleanup: deleting restored files...");
            try
            {
                // Deletes all remaining restored files, including outdated ones that could not be
                // moved to junk and non-data files.
                var toDelete = Directory.GetFiles(FilePathHelper.GetRestoredFilesPath(SessionIp, false));
                foreach (var t in toDelete)
                {
                    Log.Info("Deleting file: " + t);
                    File.Delete(t);
                }
            }
            catch (Exception ex)
            {
                Log.WarnException("Unknown error during restored data cleanup: ", ex);
            }
        }

        /// <summary>
        /// Performs data management
        /// </summary>
        public void ManageDataFiles()
        {
            Log.Info("Starting file merge...");

            // Performs 'in-place' files cut-over
            FileManager.FilesCutoverOnMerge();

            // Cut-over must run first so restored and current files are in this directory before
            // listing.
            var cdrFileList = GetSortedFiles(CutoverDirectory, string.Format("*{0}", DbaConstants.CallServerCdrFileExt));
            var trfFileList = GetSortedFiles(CutoverDirectory, string.Format("*{0}", DbaConstants.CallServerTrfFileExt));

            PrintFileListsToLog(cdrFileList, trfFileList);

            // Final files live directly in the session directory, created if missing.
            string target = string.Format("{0}{1}", FilePathHelper.GetSessionFilePath(SessionIp, true), DbaConstants.CdrFinalFile);
            string targetTrf = string.Format("{0}{1}", FilePathHelper.GetSessionFilePath(SessionIp, true), DbaConstants.TrfFinalFile);

            // Backup previous files
            BackupFile(target);
            // Backups are taken before merging, since merging appends to these files in place.
            BackupFile(targetTrf);

            // Merge files for CDR
            if (!MergeFiles(cdrFileList, target))
            {
                Log.Error("MergeFiles for CDR failed!");
            }

            // Merge files for TRF
            if (!MergeFiles(trfFileList, targetTrf))
            {
                Log.Error("MergeFiles for TRF failed!");
            }
        }

        /// <summary>
        /// Returns file list sorted by name
        /// </summary>
        /// <param name="directoryPath">Directory to scan</param>
        /// <param name="searchPattern">File search pattern</param>
        /// <returns>Returns sorted file list</returns>
        public List<string> GetSortedFiles(string directoryPath, string searchPattern)
        {
            // GetFiles returns no particular order; sorting gives chronological merge order.
            var fileList = new List<string>();
            fileList.AddRange(Directory.GetFiles(directoryPath, searchPattern));
            fileList.Sort(new DataFileNameComparator());
            Log.Debug(string.Format("Sorted {0} files, pattern '{1}{2}'", fileList.Count, directoryPath, searchPattern));
            return fileList;
        }

        /// <summary>
        /// Prints file lists to the NLog.
        /// </summary>
        /// <param name="cdrFileList">CDR file list</param>
        /// <param name="trfFileList">TRF file list</param>
        private void PrintFileListsToLog(IEnumerable<string> cdrFileList, IEnumerable<string> trfFileList)
        {   
            var fileNames = new StringBuilder();
            fileNames.AppendLine("Sorted CDR files for merging: ");
            foreach (string name in cdrFileList)
                fileNames.AppendLine(name);
            Log.Info(fileNames.ToString());

            // Reuses the builder for the second list after clearing it.
            fileNames.Clear();
            fileNames.AppendLine("Sorted TRF files for merging: ");
            foreach (string name in trfFileList)
                fileNames.AppendLine(name);
            Log.Info(fileNames.ToString());
        }
        
        ///<summary>
        /// Method for merging of groups of files
        /// <param name="fileList">input file list</param>
        /// <param name="targetFile">output file based on some format and offset</param>
        ///</summary>
        public bool MergeFiles(ICollection<string> fileList, string targetFile)
        {
            bool result = true;
            // Runs merge operation only if there is at least one file to process
            if (fileList != null && fileList.Count > 0)
            {
                // Merges files of the specified type
                foreach (string fileName in fileList)
                    if (!MergeOneFile(fileName, targetFile))
                    {
                        Log.Error(string.Format("Cannot merge file '{0}' to '{1}'", fileName, targetFile));
                        result = false;
                        // Stops at the first failure; later files stay in the cut-over directory
                        // and are deleted by cleanup.
                        break;
                    }
            }
            else 
                Log.Info("No files to merge, exiting");

            return result;
        }

        ///<summary>
        /// MergesOneFile intended to be used for merging sourceFile to existing targetFile based on the specified rules.
        /// Merge is always toward the "end" of previous collected file
        /// <param name="sourceFile">input file</param>
        /// <param name="targetFile">output file based on some format and offset</param>
        /// <remarks>
        ///  +--------------+     +--------------+
        ///  |              |     |              |
        ///  |    Source1   |     |    Source2   |
        ///  |              |     |              |
        ///  +--------------+     +--------------+
        ///  |              |     |              |
        ///  |    Source2   |     |    Source3   |
        ///  |              |     |              |
        ///  +--------------+     +--------------+
        ///                  |
        ///                  |
        ///  +--------------+|     +--------------+
        ///  |              |v     |              |
        ///  |    Source2   |      |    Source3   |
        ///  |              |      |              |
        ///  +--------------+      +--------------+
        ///                        |              |
        ///                        |    Source4   |
        ///                        |              |
        ///                        +--------------+
        ///
        /// The right file, Source3 has to be removed after sucsessful merge
        /// The next file to merge, Source4 will be merger to Source2, and so on.
        /// </remarks>
        ///</summary>
        public static bool MergeOneFile(string sourceFile, string targetFile)
        {
            Log.Info(string.Format("Merging file {0} to file {1}", sourceFile, targetFile));
            bool result = true;
            try
            {
                string sourceToAppend;
                // Overlap found: append only the source records not already at the end of the
                // target. No overlap: append the whole source.
                if (IsMatchFound(sourceFile, targetFile, out sourceToAppend))
                {
                    WriteUnMatchedPartsToTargetFile(targetFile, sourceToAppend);
                }
                else
                {
                    WriteToTargetFile(sourceFile, targetFile);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorException("Merge of files failed: ", ex);
                result = false;
            }

            // Delete source file always
            File.Delete(sourceFile);

            return result;
        }

        private static void WriteUnMatchedPartsToTargetFile(string targetFileName, string unmatchedSource)
        {
            if (String.IsNullOrWhiteSpace(targetFileName))
                throw new ArgumentException("Value cannot be null or whitespace.", "targetFileName");

            // All source records already present in the target, so nothing is appended.
            if (String.IsNullOrWhiteSpace(unmatchedSource))
                return;

            // OpenOrCreate plus seek to end appends without truncating existing data.
            using (var targetStream = new FileStream(targetFileName, FileMode.OpenOrCreate))
            {
                //Clean up last new line
                byte[] data = FileMgmtUtils.ConvertLineEndings(Encoding.ASCII.GetBytes(unmatchedSource));
                targetStream.Seek(0, SeekOrigin.End);
                targetStream.Write(data, 0, data.Length);
            }
        }

        private static void WriteToTargetFile(string sourceFileName, string targetFileName)
        {
            if (String.IsNullOrWhiteSpace(sourceFileName))
                throw new ArgumentException("Value cannot be null or whitespace.", "sourceFileName");

            if (String.IsNullOrWhiteSpace(targetFileName))
                throw new ArgumentException("Value cannot be null or whitespace.", "targetFileName");

            using (var targetStream = new FileStream(targetFileName, FileMode.OpenOrCreate))
            using (var sourceStream = new FileStream(sourceFileName, FileMode.Open))
            {
                // Buffer holds up to 64000 bytes per read.
                var data = new byte[MaxMergeBufferSize];

                sourceStream.Seek(0, SeekOrigin.Begin);

                targetStream.Seek(0, SeekOrigin.End);
                int numBytes;
                do
                {
                    numBytes = sourceStream.Read(data, 0, MaxMergeBufferSize);
                    // Converts the whole buffer, not only numBytes, so a short final read still
                    // passes the zeroed remainder on.
                    byte[] processedData = FileMgmtUtils.ConvertLineEndings(data);
                    // Zeroed after each pass so stale bytes from a longer earlier read do not
                    // carry into the next one.
                    Array.Clear(data, 0, data.Length);
                    targetStream.Write(processedData, 0, processedData.Length);
                } while (numBytes >= MaxMergeBufferSize);
            }
        }

        ///<summary>
        /// Method find matching chunk of files content. Caller decides what to do with the results.
        /// <param name="sourceFileName">input file</param>
        /// <param name="targetFileName">output file based on some format and offset</param>
        /// <param name="unmatchedSource">returned unmatched data from sourceFileName file</param>
        /// <remarks>This method runs last cycle of intersection check assuming the graph, see "MergeOneFile" method.</remarks>
        ///</summary>
        public static bool IsMatchFound(string sourceFileName, string targetFileName, out string unmatchedSource)
        {
            unmatchedSource = string.Empty;
            bool isMatched = false;

            // The window is two packet sizes, the largest overlap expected between the target tail
            // and a new file.
            var data = new byte[DbaConstants.MaxPacketDataSize*2];
            Stream targetStream = null;
            try
            {
                targetStream = new FileStream(targetFileName, FileMode.OpenOrCreate);
                // Sets position at the end of the file minus 2xDbaConstants.MaxPacketDataSize to capture the probable intersection,
                // it can't be bigger then 2xDbaConstants.MaxPacketDataSize, we use 'string.Contains(...)' below
                try
                {
                    // Seeking before the start throws for a target shorter than the window; the
                    // catch then reads the whole file.
                    targetStream.Seek(-data.Length, SeekOrigin.End);
                }
                catch
                {
                    targetStream.Seek(0, SeekOrigin.Begin);
                }
               
                List<string> sourceFileContent = ReadSourceFile(sourceFileName);

                // After seeking, usually one full window is read; a shorter target leaves zero
                // bytes at the end of the buffer that become part of the compared string.
                while (targetStream.Read(data, 0, data.Length) != 0)
                {
                    var targetData = Encoding.ASCII.GetString(data);
                    // Walks backwards so RemoveAt does not shift indexes not yet visited.
                    for (int i = sourceFileContent.Count - 1; i >= 0; i--)
                    {
                        // A record counts as present if its trimmed text appears anywhere in the
                        // target window.
                        if (targetData.Contains(sourceFileContent[i].Trim()) || targetData.Equals(sourceFileContent[i].Trim()))
                        {
                            sourceFileContent.RemoveAt(i);
                            isMatched = true;
                        }
                    }
                }

                // When nothing matched, unmatchedSource stays empty and the caller appends the whole
                // file instead.
                if (isMatched)
                {
                    foreach (var sourceRecord in sourceFileContent)
                        unmatchedSource = unmatchedSource + sourceRecord;
                }

                return isMatched;
            }
            catch (Exception e)
            {
                Log.ErrorException("Cannot merge files: ", e);
                throw;
            }
            finally
            {
                if (targetStream != null) targetStream.Close();
            }
        }

        /// <summary>
        /// Returns source file content as list of strings
        /// </summary>
        /// <param name="sourceFileName">Full file name</param>
        /// <returns>Returns source file content as list of strings</returns>
        private static List<string> ReadSourceFile(string sourceFileName)
        {
            if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");

            var result = new List<string>();
            var builder = string.Empty;

            using (var streamReader = new StreamReader(sourceFileName, Encoding.ASCII))
            {
                while (streamReader.Peek() >= 0)
                {
                    string line = streamReader.ReadLine();
                    // An empty line ends a record; consecutive empty lines produce no empty
                    // records.
                    if (string.IsNullOrEmpty(line))
                    {
                        if (string.IsNullOrWhiteSpace(builder))
                            continue;

                        result.Add(builder);
                        builder = string.Empty;
                    }

                    // An empty line that closes a record is also prepended to the next record as
                    // "\r\n".
                    builder = builder + line + "\r\n";
                }
            }

            // A trailing record of only a line break is dropped.
            if (!String.IsNullOrEmpty(builder) && builder.Length > "\r\n".Length)
            {
                result.Add(builder);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Performs backup of given file
        /// </summary>
        /// <param name="fileName">Name of file to backup</param>
        private void BackupFile(string fileName)
        {
            Log.Info(string.Format("Performing backup: {0}", fileName));
            if (File.Exists(fileName))
            {
                try
                {
                    string oldFileName = fileName.Substring(fileName.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1);
                    // Backup name gets a yyyyMMddHHmm suffix, so two runs in the same minute
                    // overwrite one backup.
                    string backupFileName = string.Format("{0}{1}.{2:yyyyMMddHHmm}", FilePathHelper.GetSessionBackupFilesPath(SessionIp, true), oldFileName, DateTime.Now);
                    Log.Info(string.Format("Copying file: {0} -> {1}", fileName, backupFileName));
                    File.Copy(fileName, backupFileName, true);
                }
                catch (Exception e)
                {
                    Log.ErrorException("Unknown error during file backup: ", e);
                }
            }
            else
            {
                Log.Info(string.Format("File {0} doesn't exists, backup aborted.", fileName));
            }
        }

        /// <summary>
        /// Performs single backup directory cleanup
        /// </summary>
        private void BackupDirectoryCleanup()
        {
            try
            {
                var backupFilesPath = FilePathHelper.GetSessionBackupFilesPath(SessionIp, false);
                string[] searchPatterns = new[]
                {
                    DbaConstants.CdrBackupFilesSearchPattern,
                    DbaConstants.TrfBackupFilesSearchPattern
                };

                foreach (string searchPattern in searchPatterns)
                {
                    string[] filesArray = Directory.GetFiles(backupFilesPath, searchPattern);
                    // Cleanup starts only when the count exceeds MaxBackupFiles.
                    if (filesArray.Length > DbaConstants.MaxBackupFiles)
                    {
                        Log.Info(string.Format("Starting {0} backup files cleanup...", searchPattern));
                        // Ordinal name sort; with the timestamp suffix this is oldest first.
                        Array.Sort(filesArray);
                        // Deletes the oldest files and keeps the newest MaxBackupFiles; with limit 5
                        // and 7 files, indexes 0 and 1 go.
                        for (int i = 0; i < filesArray.Length - DbaConstants.MaxBackupFiles; i++)
                        {
                            try
                            {
                                string fileName = filesArray[i];
                                Log.Info(string.Format("Deleting file: {0}", fileName));
                                File.Delete(fileName);
                            }
                            catch (Exception e)
                            {
                                Log.ErrorException("Unknown error during file delete: ", e);
                            }
                        }
                    }
                    else
                    {
                        Log.Info(string.Format("No cleanup needed for backup {0} files", searchPattern));
                    }

                }
            }
            catch (Exception e)
            {
                Log.ErrorException("Unknown error during backup files cleanup: ", e);
            }
        }
    }
}
