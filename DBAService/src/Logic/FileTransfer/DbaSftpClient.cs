/*
 * Connects to a call server over SFTP, moves its CDR and traffic files into a local restore folder
 * and deletes each remote copy after it is downloaded. The SSH.NET client is built in the
 * constructor but only connects in OpenConnection, and CloseConnection disposes of it for good, so
 * each instance is used as open, fetch, close, once. GetCdrAndTrfFiles switches into the call
 * server data directory when needed and filters entries by name. It counts each file whose
 * download succeeded, whether or not the remote delete did.
 */
using NLog;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DBACommon.Logic.Helper;

namespace DBAService.Logic.FileTransfer
{
    class DbaSftpClient: IDbaFtpClient
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set to null by CloseConnection, after which GetCdrAndTrfFiles returns 0 and
        /// OpenConnection can no longer connect.
        /// </summary>
        private SftpClient _sftpClient;

        public string IpAddress { get; set; }
        public string FtpLogin { get; set; }
        public string FtpPassword { get; set; }

        public DbaSftpClient(string ipAddress, string sftpLogin, string sftpPassword)
        {
            IpAddress = ipAddress;
            FtpLogin = sftpLogin;
            FtpPassword = sftpPassword;
            _sftpClient = new SftpClient(ipAddress, sftpLogin, sftpPassword);
        }

        public void OpenConnection()
        {
            _sftpClient.Connect();
            Log.Info(string.Format("SFTP connection opened to {0}", IpAddress));
        }

        
        public int GetCdrAndTrfFiles()
        {
            // File names are appended directly to this path, so it must already end with a
            // directory separator.
            string dstFilesPath = FilePathHelper.GetRestoredFilesPath(IpAddress, true);

            int transferCount = 0;

            // When the client is not connected or is already closed, nothing is transferred and 0
            // is returned.
            if (_sftpClient == null || !_sftpClient.IsConnected)
            {
                Log.Info(transferCount + " files transferred for session " + IpAddress);
                return transferCount;
            }
            
            String workingDirectory = _sftpClient.WorkingDirectory;
            IEnumerable<SftpFile> directoryFiles;
            // This is a substring test, so a working directory that merely contains the data path
            // counts as already being inside it.
            if (!workingDirectory.Contains(DbaConstants.CallServerDataPath))
            {
                // Change to the call server data directory if it exists
                if (_sftpClient.Exists(DbaConstants.CallServerDataPath))
                {
                    Log.Info(string.Format("Changing directory to '{0}' from '{1}'", DbaConstants.CallServerDataPath, workingDirectory));
                    _sftpClient.ChangeDirectory(DbaConstants.CallServerDataPath);
                    directoryFiles = _sftpClient.ListDirectory(".");
                }
                else
                {
                    Log.Warn(string.Format("Directory {0} doesn't exist for account {1}. Please check configuration settings refer to \"Configuration guide\"",
                        DbaConstants.CallServerDataPath, FtpLogin));
                    Log.Info(transferCount + " files transferred for session " + IpAddress);
                    return transferCount;
                }
            }
            else
                directoryFiles = _sftpClient.ListDirectory("");

            foreach (SftpFile attr in directoryFiles)
            {
                String fileName = attr.Name;
                // Matching is by substring, not by suffix, so a name holding either extension
                // anywhere in it qualifies, even one with a further suffix after the extension.
                if (fileName.Contains(DbaConstants.CallServerCdrFileExt) ||
                    fileName.Contains(DbaConstants.CallServerTrfFileExt))
                {
                    // Skip files from Element Manager and the default CDR/TRF files.
                    if (DbaConstants.ElementManagerTrfFileNames.Contains(fileName) 
                        || fileName.Equals(DbaConstants.CdrFileName) 
                        || fileName.Equals(DbaConstants.TrfFileName))
                    {
                        continue;
                    }
                        
                    // Only plain file names are stored in the destination folder
                    if (!IsPlainFileName(fileName))
                    {
                        Log.Warn(string.Format("Skipping remote file with unexpected name: {0}", fileName));
                        continue;
                    }

                    // Download file from CS server
                    String fileDest = dstFilesPath + fileName;
                    // A failed download skips both the delete and the counter, so the remote file
                    // stays for the next run; FileMode.Create overwrites any local file of the
                    // same name.
                    FileStream localFileStream = null;
                    try
                    {
                        Log.Info(string.Format("Getting remote file: {0}", fileName));
                        localFileStream = new FileStream(fileDest, FileMode.Create);
                        _sftpClient.DownloadFile(fileName, localFileStream);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        Log.ErrorException("File transfer is stopped due to interrupt", e);
                        // Interrupts are rethrown, so a stopping thread ends the whole transfer
                        // instead of moving on to the next file.
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.ErrorException("Unknown error during file download: ", e);
                        continue;
                    }
                    finally
                    {
                        try
                        {
                            if (localFileStream != null)
                                localFileStream.Close();
                        }
                        catch (Exception e)
                        {
                            Log.DebugException("Unknown error when trying to close file stream: ", e);
                        }
                    }

                    // Delete remote file
                    try
                    {
                        Log.Info(string.Format("Deleting remote file: {0}", fileName));
                        // Runs only after the local stream is closed; if the delete fails, the
                        // file is still counted and is downloaded again next time, replacing the
                        // local copy.
                        _sftpClient.DeleteFile(fileName);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        Log.ErrorException("File transfer is stopped due to interrupt", e);
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.ErrorException("Unknown error during remote file delete: ", e);
                    }

                    // Increment transferred files counter
                    transferCount++;
                }
            }
            Log.Info(transferCount + " files transferred for session " + IpAddress);
            return transferCount;
        }

        /// <summary>
        /// Refuses names that are empty, that hold any character invalid in a local file name (the
        /// platform's directory separator among them), or that are the directory entries . and ..,
        /// because the name is joined straight onto the destination path.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName != "." && fileName != "..";
        }
        
        /// <summary>
        /// A second call finds the client null, skips both disconnect and dispose, and only logs.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                Log.Debug(string.Format("Closing connection for {0}", IpAddress));
                if (_sftpClient != null && _sftpClient.IsConnected)
                {
                    _sftpClient.Disconnect();
                }
                Log.Info(string.Format("SFTP connection to {0} closed.", IpAddress));
            }
            catch (NullReferenceException e)
            {
                // Null and already-disposed failures are logged only at debug level; any other
                // disconnect error is logged as an error.
                Log.DebugException(string.Format("Failed to disconnect from CS {0}", IpAddress), e);
            }
            catch (ObjectDisposedException e)
            {
                Log.DebugException(string.Format("Failed to disconnect from CS {0}", IpAddress), e);
            }
            catch (Exception e)
            {
                Log.ErrorException(string.Format("Failed to disconnect from CS {0}", IpAddress), e);
            }
            finally
            {
                if (_sftpClient != null)
                {
                    // Dispose and the null assignment happen even when disconnect throws, so the
                    // instance cannot be reconnected afterwards.
                    _sftpClient.Dispose();
                    _sftpClient = null;
                }
            }
        }
    }
}
