using System;
using System.IO;
using System.Threading;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Helper;
using EnterpriseDT.Net.Ftp;
using NLog;

namespace DBAService.Logic.FileTransfer
{
    /// <summary>
    /// Wrapper class for FTP.
    /// </summary>
    internal class DbaFtpClient : IDbaFtpClient
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor for ftp client.
        /// </summary>
        /// <param name="ipAddress">IP address of remote client.</param>
        /// <param name="ftpLogin">FTP login name.</param>
        /// <param name="ftpPassword">FTP password.</param>        
        public DbaFtpClient(string ipAddress, string ftpLogin, string ftpPassword)
        {            
            IpAddress = ipAddress;
            FtpLogin = ftpLogin;
            FtpPassword = ftpPassword;
            
            FtpClient = null;
        }

        #region DBA FTP client interface functions

        /// <summary>
        /// Opens FTP connection and sets connection parameters.
        /// </summary>
        public void OpenConnection()
        {
            // Reopening drops any earlier connection first so that only one FTPClient is held.
            if (FtpClient != null)
                CloseConnection();
            
            FtpClient = new FTPClient();
            FtpClient.RemoteHost = IpAddress;
            FtpClient.Connect();
            FtpClient.Login(FtpLogin, FtpPassword);
            // Passive mode and binary transfer are set after login so that record files download
            // byte for byte.
            FtpClient.ConnectMode = FTPConnectMode.PASV;
            FtpClient.TransferType = FTPTransferType.BINARY;

            Log.Info("FTP connection opened to {0}", IpAddress);
        }

        /// <summary>
        /// Main FTP client function. Lists files from CS /DBA/data directory.
        /// Copies CDR and TRF files, except 'dba.cdr', 'dba.trf' and Element Manager 
        /// TRF files, and deletes all copied files.
        /// </summary>
        /// <remarks>Function uses FtpClient for FTP communication.</remarks>
        public int GetCdrAndTrfFiles()
        {
            // The local target directory is resolved before the connection check so that the path
            // exists even when nothing is transferred.
            string localPath = FilePathHelper.GetRestoredFilesPath(IpAddress, true);

            int transferCount = 0;
            
            // With no open connection the method returns 0 rather than throwing.
            if (FtpClient == null || !FtpClient.IsConnected)
            {
                Log.Info("{0} files transferred for session {1}", transferCount, IpAddress);
                return transferCount;
            }
            
            // Get current working directory
            string currentDirectory = FtpClient.Pwd();

            // Go to proper directory - "/DBA/data"
            if (!currentDirectory.Contains(DbaConstants.CallServerDataPath))
            {
                // When the data directory is missing nothing is downloaded and 0 is returned.
                if (FtpClient.Exists(DbaConstants.CallServerDataPath))
                {
                    Log.Info("Changing directory to '{0}' from '{1}'", DbaConstants.CallServerDataPath, currentDirectory);
                    FtpClient.ChDir(DbaConstants.CallServerDataPath);
                }
                else
                {
                    Log.Warn("Directory {0} doesn't exist for account {1}. " +
                             "Please check configuration settings for CoRes platforms refer to \"Configuration guide\"",
                             DbaConstants.CallServerDataPath, FtpLogin);
                    Log.Info("{0} files transferred for session {1}", transferCount, IpAddress);
                    return transferCount;
                }
            }

            string[] files = FtpClient.Dir();

            // List files from remote directory
            foreach (string remoteFileName in files)
            {
                // Contains, not EndsWith, so any name holding the extension anywhere matches.
                if (remoteFileName.Contains(DbaConstants.CallServerCdrFileExt) ||
                    remoteFileName.Contains(DbaConstants.CallServerTrfFileExt))
                {
                    // Skip Element Manager generated trf files, Element Manager removes them itself.
                    if (DbaConstants.ElementManagerTrfFileNames.Contains(remoteFileName))
                        continue;

                    // These are excluded by exact name and are never downloaded or deleted.
                    if (remoteFileName.Equals(DbaConstants.CdrFileName) || remoteFileName.Equals(DbaConstants.TrfFileName))
                        continue;

                    // Only plain file names can be stored in the local directory.
                    if (remoteFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        Log.Warn("Skipping remote file with invalid name: {0}", remoteFileName);
                        continue;
                    }

                    FileStream fileStream = null;

                    try
                    {
                        Log.Info("Getting remote file: {0}", remoteFileName);

                        // Create truncates an existing local file of the same name.
                        fileStream = new FileStream(localPath + remoteFileName, FileMode.Create);

                        FtpClient.Get(fileStream, remoteFileName);
                    }  
                    catch (ThreadInterruptedException e)
                    {
                        // An interrupt ends the transfer, so the remote file of an unfinished
                        // download is kept.
                        Log.ErrorException("File transfer is stopped due to interrupt", e);
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.ErrorException("Unknown error during file download: ", e);
                        // A failed download skips the delete, so the remote file stays for the
                        // next run.
                        continue;
                    }
                    finally
                    {
                        try
                        {
                            if (fileStream != null)
                                fileStream.Close();
                        }
                        catch (Exception e)
                        {
                            Log.DebugException("Unknown error when trying to close file stream: ", e);
                        }
                    }
       
                    // Delete file from remote path
                    try
                    {
                        Log.Info("Deleting remote file: {0}", remoteFileName);
                        FtpClient.Delete(remoteFileName);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        Log.ErrorException("File transfer is stopped due to interrupt", e);
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.ErrorException("Unknown error during remote file delete:", e);
                    }

                    // Counted even when the remote delete failed, so the count is of downloads,
                    // not of deletions.
                    transferCount++;
                }
            }
                        
            Log.Info("{0} files transferred for session {1}", transferCount, IpAddress);
            return transferCount;
        }

        /// <summary>
        /// Closes the FTP connection.
        /// </summary>
        public void CloseConnection()
        {
            try
            {     
                Log.Debug("Closing connection for {0}", IpAddress);

                // Throws NullReferenceException when no connection was ever opened; the catch only
                // logs it.
                FtpClient.Quit();

                Log.Info("FTP connection to {0} closed.", IpAddress);
            }
            catch (Exception e)
            {
                Log.ErrorException("Unknown error during FTP session close: ", e);
            }
        }

        #endregion DBA FTP client interface functions

        #region DBA FTP client properties
        /// <summary>Gets or sets the IP address of the remote client.</summary>                   
        public string IpAddress { get; set; }
        
        public string FtpLogin { get; set; }

        public string FtpPassword { get; set; }
       
        /// <summary>
        /// Null until OpenConnection; the other members test for that.
        /// </summary>
        private FTPClient FtpClient { get; set;}

        #endregion DBA FTP client properties
    }
}
