// Stand-in for the edtFTPnet library (EnterpriseDT.Net.Ftp), which no package registry serves here.
// It holds only the members that DbaFtpClient and FileTransferSession use, and hands the FTP work
// on to FluentFTP. Written from those callers; not the library's own code.
using System;
using System.IO;
using System.Linq;
using System.Net;
using FluentFTP;

namespace EnterpriseDT.Net.Ftp
{
    public enum FTPConnectMode
    {
        PASV,
        ACTIVE
    }

    public enum FTPTransferType
    {
        ASCII,
        BINARY
    }

    /// <summary>
    /// Thrown for a failure that the FTP server or the connection reports.
    /// </summary>
    public class FTPException : Exception
    {
        public FTPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// An FTP client: Connect names the server, Login opens the session, and the other calls act
    /// in the remote working directory.
    /// </summary>
    public class FTPClient
    {
        private FtpClient _client;

        public string RemoteHost { get; set; }

        public FTPConnectMode ConnectMode
        {
            set
            {
                _client.DataConnectionType = value == FTPConnectMode.PASV
                    ? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
            }
        }

        public FTPTransferType TransferType
        {
            set { _client.DownloadDataType = value == FTPTransferType.BINARY ? FtpDataType.Binary : FtpDataType.ASCII; }
        }

        public bool IsConnected
        {
            get { return _client != null && _client.IsConnected; }
        }

        public void Connect()
        {
            _client = new FtpClient(RemoteHost);
        }

        public void Login(string user, string password)
        {
            _client.Credentials = new NetworkCredential(user, password);
            Call(() => { _client.Connect(); return true; });
        }

        public string Pwd()
        {
            return Call(() => _client.GetWorkingDirectory());
        }

        public bool Exists(string remotePath)
        {
            return Call(() => _client.DirectoryExists(remotePath) || _client.FileExists(remotePath));
        }

        public void ChDir(string remoteDirectory)
        {
            Call(() => { _client.SetWorkingDirectory(remoteDirectory); return true; });
        }

        /// <summary>
        /// Names of the entries in the remote working directory.
        /// </summary>
        public string[] Dir()
        {
            return Call(() => _client.GetListing(_client.GetWorkingDirectory()).Select(item => item.Name).ToArray());
        }

        public void Get(Stream destination, string remoteFile)
        {
            if (!Call(() => _client.Download(destination, remoteFile)))
            {
                throw new FTPException("Download failed: " + remoteFile, null);
            }
        }

        public void Delete(string remoteFile)
        {
            Call(() => { _client.DeleteFile(remoteFile); return true; });
        }

        public void Quit()
        {
            _client.Disconnect();
        }

        private static T Call<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (FtpException e) when (e.InnerException is System.Threading.ThreadInterruptedException)
            {
                // An interrupted wait reaches the caller as the interrupt itself.
                throw e.InnerException;
            }
            catch (FtpException e)
            {
                throw new FTPException(e.Message, e);
            }
        }
    }
}
