/*
 * Client contract used by FileTransferSession: open a connection, fetch files and return their
 * count, then close.
 */
namespace DBAService.Logic.FileTransfer
{
    internal interface IDbaFtpClient
    {
        string IpAddress { get; set; }

        string FtpLogin { get; set; }

        string FtpPassword { get; set; }

        void OpenConnection();

        int GetCdrAndTrfFiles();
        
        void CloseConnection();
    }
}
