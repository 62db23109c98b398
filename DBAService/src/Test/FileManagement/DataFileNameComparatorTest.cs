/*
 * Checks the comparator's ordering on .cdr names: 05171430.cdr compares above 05162300.cdr, the
 * reversed call is negative, and two identical names give zero; only the sign of each result is
 * asserted.
 */
using DBAService.Logic.FileManagement;

using NUnit.Framework;

namespace DBAService.Test.FileManagement
{
    [TestFixture]
    class DataFileNameComparatorTest
    {
        [Test]
        public void CompareTest()
        {
            var comparator = new DataFileNameComparator();
            string file1 = "05171430.cdr";
            string file0 = "05162300.cdr";
            string file01 = "05171430.cdr";
            Assert.AreEqual(true, 0 < comparator.Compare(file1, file0));
            Assert.AreEqual(true, 0 > comparator.Compare(file0, file1));
            Assert.AreEqual(true, 0 == comparator.Compare(file01, file1));
        }
    }
}
