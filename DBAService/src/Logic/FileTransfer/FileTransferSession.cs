/*
 * Runs one FTP or SFTP collection from a call server on a background thread while the calling
 * thread blocks until the transfer ends or is stopped. StartFileTransfer builds the client, starts
 * FileTransferTask and then waits in stages, and StopFileTransfer waits again before interrupting.
 * The worker opens the connection, fetches the files and records FileCount or TransferError. In
 * its finally block it closes the client and passes the session to FtpEventListener, so the
 * listener sees the final state.
 */
using System;
using System.Threading;
using NLog;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;

using EnterpriseDT.Net.Ftp;
using Renci.SshNet.Common;

namespace DBAService.Logic.FileTransfer
{
    internal class FileTransferSession
    {
        #region Static

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public Properties

        public IFtpEventListener FtpEventListener { get; set; }

        public SessionData SessionData { get; set; }

        /// <summary>
        /// Set only by the worker when an exception other than an interrupt ends the transfer; an
        /// interrupt leaves it false.
        /// </summary>
        public Boolean TransferError { get; private set; }

        /// <summary>
        /// Holds the count GetCdrAndTrfFiles returns; it stays 0 if the transfer fails before that
        /// call completes.
        /// </summary>
        public Int32 FileCount { get; private set; }

        #endregion

        #region Private Fields

        private Thread _fileTransferThread;

        private IDbaFtpClient _ftpClient;

        #endregion
         
        #region Public Methods

        public FileTransferSession(SessionData sessionData)
        {
            SessionData = sessionData;
            TransferError = false;
            FileCount = 0;

            _fileTransferThread = null;
        }

        public void StartFileTransfer()
        {
            Log.Info(String.Format("Starting {0} session to {1}", (SessionData.IsSftp == true)?"SFTP":"FTP",  SessionData.IpAddress));
            // IsSftp picks the client type; the cast gives both branches of the conditional a
            // common type.
            _ftpClient = (SessionData.IsSftp)? (IDbaFtpClient) new DbaSftpClient(SessionData.IpAddress, SessionData.FtpLogin, SessionData.FtpPassword) :  
                         new DbaFtpClient(SessionData.IpAddress, SessionData.FtpLogin, SessionData.FtpPassword);

            _fileTransferThread = new Thread(FileTransferTask);            
            // A background thread does not keep the process alive at shutdown.
            _fileTransferThread.IsBackground = true;
            _fileTransferThread.Name = DbaConstants.FtpSessionThreadNamePrefix + SessionData.IpAddress;

            Log.Debug(string.Format("Starting {0} file transfer thread for {1}", (SessionData.IsSftp == true) ? "SFTP" : "FTP", SessionData.IpAddress));
            _fileTransferThread.Start();

            // Blocks the caller. With a wait period of 5 it sleeps 5 seconds, then joins for up to
            // 5 minutes, and only then falls back to StopFileTransfer.
            Thread.Sleep(TimeSpan.FromSeconds(DbaConstants.FtpSessionFinishWaitPeriod));
            if (true == _fileTransferThread.Join(TimeSpan.FromMinutes(DbaConstants.FtpSessionFinishWaitPeriod)))
            {
                Log.Debug("Thread was closed");
            }
            else
            {
                Log.Debug("Thread still alive");
                StopFileTransfer();
                Log.Debug("Thread was closed");
            }                
        }

        /// <summary>
        /// Waits up to FtpSessionFinishWaitPeriod more minutes, then calls Interrupt, which only
        /// takes effect once the worker blocks in a sleep, wait or join, and then waits that many
        /// seconds. The thread reference is dropped even if the worker is still alive.
        /// </summary>
        public void StopFileTransfer()
        {
            Log.Debug("Stoping File Transfer");
            

            if (_fileTransferThread != null && _fileTransferThread.IsAlive)
            {
                if (_fileTransferThread.Join(TimeSpan.FromMinutes(DbaConstants.FtpSessionFinishWaitPeriod)) == false)
                {
                    Log.Info(string.Format("Waiting for too long, interrupt file transfer session {0}", SessionData.IpAddress));
                    _fileTransferThread.Interrupt();

                    _fileTransferThread.Join(TimeSpan.FromSeconds(DbaConstants.FtpSessionFinishWaitPeriod));
                    if (_fileTransferThread.IsAlive)
                    {
                        Log.Warn("File transfer session will be closed forcibly ");                        
                    }
                }
                _fileTransferThread = null;
            }
            Log.Info(string.Format("File transfer session {0} successfully stopped", SessionData.IpAddress));
        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Worker body; the specific interrupt, SSH and FTP handlers must come before the general
        /// Exception handler.
        /// </summary>
        private void FileTransferTask()
        {
            try
            {
                _ftpClient.OpenConnection();

                FileCount = _ftpClient.GetCdrAndTrfFiles();
            }
            catch (ThreadInterruptedException e)
            {
                Log.ErrorException("File transfer is stopped due to interrupt", e);
            }
            catch (SshException e)
            {
                TransferError = true;
                Log.DebugException("SSH exception during file transfer", e);
            }
            catch (FTPException e)
            {
                TransferError = true;
                Log.DebugException("FTP exception during file transfer", e);
            }
            catch (Exception e)
            {
                TransferError = true;
                Log.ErrorException("Unknown exception during file transfer", e);
            }
            finally
            {
                // Runs on every outcome, so the connection is closed and the listener is called
                // from this worker thread even after an exception.
                Log.Info(string.Format("Try to close connection {0}", SessionData.IpAddress));
                if (_ftpClient != null)
                {
                    _ftpClient.CloseConnection();
                }
                if (FtpEventListener != null)
                {
                    FtpEventListener.OnFtpComplete(this);
                }
            }
        }

        #endregion
    }
}
