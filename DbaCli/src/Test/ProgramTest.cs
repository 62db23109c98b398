/*
 * Runs command-line arguments through Program.RunCommand against a service manager started once
 * for the whole fixture, then checks the saved session and the live session count.
 */
using DBACommon.Logic.Database;
using DbaCli.Logic;
using DBAService.Logic.Manager;
using NUnit.Framework;

namespace DbaCli.Test
{
    /// <summary>
    /// Runs commands against the service, hosted in this process as its console mode hosts it.
    /// </summary>
    [TestFixture]
    internal class ProgramTest
    {
        [TestFixtureSetUp]
        public void StartService()
        {
            ServiceManager.Instance.StartManager();
        }

        [TestFixtureTearDown]
        public void StopService()
        {
            ServiceManager.Instance.StopManager();
        }

        [Test]
        public void StartSavesTheSessionAndStopEndsIt()
        {
            Assert.AreEqual(ExitCode.Success, Program.RunCommand(Parser.GetOptions(new[] { "-c", "127.0.0.6", "admin", "secret", "DATATYPE=CDR", "RECONNECT=NO" })));
            // The CDR data type from the command line is expected to be stored as the number 2 on
            // the session saved for that address.
            Assert.AreEqual(2, DaoFactory.GetSessionDao().GetSessionByIp("127.0.0.6").DataType);
            // Exactly one live session must exist, so a session left by another test in this
            // fixture would fail this check.
            Assert.IsTrue(ServiceManager.Instance.SessionManager.GetAllSessionsStatus().Count == 1);

            System.Threading.Thread.Sleep(500);
            Assert.AreEqual(ExitCode.Success, Program.RunCommand(Parser.GetOptions(new[] { "-r", "127.0.0.6" })));
        }
    }
}
