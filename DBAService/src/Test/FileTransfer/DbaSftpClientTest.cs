/*
 * An ignored manual test that opens an SFTP connection to a fixed server, fetches its CDR and
 * traffic files and closes the connection.
 */
using DBAService.Test;
using DBAService.Logic.FileTransfer;
using NUnit.Framework;

namespace DBAService.Test.FileTransfer
{
    [TestFixture]
    class DbaSftpClientTest
    {
        [Test(Description = ""), Ignore]
	public void FileTransferTest()
        {
            DbaSftpClient sftpClient = new DbaSftpClient("192.168.27.70", "sftpuser", "<password>");
            sftpClient.OpenConnection();
            sftpClient.GetCdrAndTrfFiles();
            sftpClient.CloseConnection();
        }
    }
}
