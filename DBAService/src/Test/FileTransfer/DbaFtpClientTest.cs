/*
 * Runs one full download pass against a live call server; the test is ignored unless run by hand.
 */
using DBAService.Logic.FileTransfer;
using NUnit.Framework;

namespace DBAService.Test.FileTransfer
{
    /// <summary>
    /// Test <see cref="DbaFtpClient" />.
    /// </summary>
    [TestFixture]
    class DbaFtpClientTest
    {   
        [Test]
        [Ignore]
        public void FileTransferTest()
        {
            var ftp = new DbaFtpClient(TestEnvironment.CsIpAddress, TestEnvironment.CsFtpLogin,
                TestEnvironment.CsFtpPassword);
            // The connection must be opened first; without it the download pass returns 0 at once.
            ftp.OpenConnection();
            ftp.GetCdrAndTrfFiles();
            ftp.CloseConnection();
        }

    }
}
