/*
 * Tests the named-mutex helpers of FileLockHelper. SetUp creates a named mutex for one fake IP
 * before each test, and TearDown closes it afterwards. GetExistingMutexTest therefore covers an IP
 * whose mutex already exists and one whose mutex does not, and expects an acquirable mutex in both
 * cases.
 */
using System.Threading;
using DBACommon.Logic.Helper;
using NUnit.Framework;

namespace DBACommon.Test.Helper
{
    [TestFixture]
    internal class FileLockHelperTest
    {
        private const string ExistingMutexFakeIp = "11.11.11.11";
        private const string NonExistingMutexFakeIp = "11.11.11.12";
        
        private Mutex _existingMutex;

        [SetUp]
        public void SetUp()
        {
            // The name follows the pattern GetMutexNameTest asserts: the IP's dots become
            // underscores after the DBA_MUTEX_ prefix. Passing false leaves the mutex unowned, so
            // the helper's handle can acquire it.
            _existingMutex = new Mutex(false, "DBA_MUTEX_11_11_11_11");
        }

        [TearDown]
        public void TearDown()
        {
            _existingMutex.Close();
        }

        [Test]
        public void CreateMutexForSessionTest()
        {
            Mutex actual = FileLockHelper.CreateMutexForSession("10.10.10.10");
            Assert.AreEqual(true, actual.WaitOne(1000));
            actual.ReleaseMutex();
            actual.Close();
        }

        [Test]
        public void GetExistingMutexTest()
        {
            Mutex mutex1 = FileLockHelper.GetExistingMutex(ExistingMutexFakeIp);
            Assert.AreEqual(true, mutex1.WaitOne(1000));
            mutex1.ReleaseMutex();
            mutex1.Close();

            Mutex mutex2 = FileLockHelper.GetExistingMutex(NonExistingMutexFakeIp);
            Assert.AreEqual(true, mutex2.WaitOne(1000));
            mutex2.ReleaseMutex();
            mutex2.Close();
        }

        [Test]
        public void GetMutexNameTest()
        {
            Assert.AreEqual("DBA_MUTEX_11_11_11_11", FileLockHelper.GetMutexName(ExistingMutexFakeIp));
        }
    }
}
