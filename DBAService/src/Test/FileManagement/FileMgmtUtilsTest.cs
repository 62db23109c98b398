/*
 * Checks that GetFileDateFromFileName reads the MMddHHmm stamp of a file name, bare or behind
 * folders, into a date in the current year.
 */
using System;
using DBACommon.Logic.Helper;
using DBAService.Logic.FileManagement;
using NUnit.Framework;

namespace DBAService.Test.FileManagement
{
    /// <summary>
    /// Test <see cref="FileMgmtUtils" />.
    /// </summary>
    [TestFixture]
    class FileMgmtUtilsTest
    {
        [Test]
        public void GetFileDateFromFileNameTest()
        {
            var fileName = "05171430.cdr";
            var pathAndfilename = "fake" + DbaConstants.PathDelimiter + "path" + DbaConstants.PathDelimiter + fileName;
            var dateExpected = new DateTime(DateTime.Now.Year, 5, 17, 14, 30, 0);
            
            Assert.AreEqual(dateExpected, FileMgmtUtils.GetFileDateFromFileName(fileName));
            // With folders in front the parser starts after the last delimiter, so both calls read
            // 05171430.
            Assert.AreEqual(dateExpected, FileMgmtUtils.GetFileDateFromFileName(pathAndfilename));
        }
    }
}
