/*
 * Checks that the backup path for a session, with false as the second argument, is the IP followed
 * by DBA and backup, joined by the platform's path delimiter.
 */
using DBACommon.Logic.Helper;
using NUnit.Framework;

namespace DBACommon.Test.Helper
{
    [TestFixture]
    internal class FilePathHelperTest
    {
        public static string SessionIp = "10.10.10.10";

        [Test]
        public void GetSessionBackupFilesPathTest()
        {
            string path = FilePathHelper.GetSessionBackupFilesPath(SessionIp, false);
            Assert.AreEqual(SessionIp + DbaConstants.PathDelimiter + "DBA" + DbaConstants.PathDelimiter + "backup", path);
        }
    }
}
