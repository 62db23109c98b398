/*
 * Checks the cutover file names FileManager builds for one call server address. Each is expected
 * as the address, then the DBA and data folders, then an eight-digit MMddHHmm name with a .cdr
 * extension.
 */
using System;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Helper;
using DBAService.Logic.FileManagement;
using NUnit.Framework;

namespace DBAService.Test.FileManagement
{
    /// <summary>
    /// Test <see cref="FileManager" />.
    /// </summary>
    [TestFixture]
    class FileManagerTest
    {
        private const string FakeIp = "10.10.10.10";

        [Test]
        public void GetCutoverFileNameFutureDateTest()
        {
            var fileManager = new FileManager(FakeIp);
            
            // The future-date name is expected to carry the fixed stamp 12312359, the last minute
            // of a year.
            Assert.AreEqual(
                    FakeIp + DbaConstants.PathDelimiter + "DBA" + DbaConstants.PathDelimiter + "data" + DbaConstants.PathDelimiter + "12312359" + ".cdr",
                    fileManager.GetCutoverFileNameFutureDate("current.dba.cdr"));
        }

        [Test]
        public void GetCutoverFileNameTest()
        {
            var fileManager = new FileManager(FakeIp);
            // The expected stamp is 01010001, the first minute of the current year.
            var expected = new DateTime(DateTime.Now.Year, 1, 1, 0, 1, 0);

            Assert.AreEqual(
                    FakeIp + DbaConstants.PathDelimiter + "DBA" + DbaConstants.PathDelimiter + "data" + DbaConstants.PathDelimiter + string.Format("{0:MMddHHmm}", expected) + ".cdr",
                    fileManager.GetCutoverFileName("current.dba.cdr"));
        }
    }
}
