/*
 * Exercises MainFormController against the session rows and runtime values stored through
 * DaoFactory. The service manager is started once for the fixture and stopped at its end. Each
 * test begins with an emptied session table and a new controller, so the controller's Sessions
 * list holds only what that test adds or loads. Add, edit and delete are checked in both the list
 * and the stored rows. Sort is checked by the resulting address order, and run, status and stop go
 * through the running service.
 */
using System.Linq;
using System.Threading;
using DBACommon.Logic.Database;
using DBACommon.Logic.Model;
using DBAGUI.Logic.GUI;
using DBAGUI.Logic.Model;
using DBAService.Logic.Manager;
using NUnit.Framework;

namespace DBAGUI.Test.GUI
{
    /// <summary>
    /// The controller's jobs against dba.db and the service, hosted in this process as its console
    /// mode hosts it.
    /// </summary>
    [TestFixture]
    internal class MainFormControllerTest
    {
        private MainFormController _controller;

        /// <summary>
        /// Only the address and site name vary; credentials and flags are fixed, and the status
        /// starts as Unknown.
        /// </summary>
        private static SessionInfo Session(string ipAddress, string siteName)
        {
            return new SessionInfo(ipAddress, "admin", "secret", "dba", "pw", true, false, false, false,
                                   SessionState.Unknown, false, siteName);
        }

        /// <summary>
        /// Keeps the list's order, so sequence assertions on the result also check sorting.
        /// </summary>
        private static string[] Addresses(MainFormController controller)
        {
            return controller.Sessions.Select(session => session.IpAddress).ToArray();
        }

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

        [SetUp]
        public void EmptyDatabase()
        {
            // Every stored session is deleted before each test, and only then is the controller
            // built, so no test sees rows another one left.
            foreach (var session in DaoFactory.GetSessionDao().GetAllSessions())
            {
                DaoFactory.GetSessionDao().DeleteSession(session);
            }
            _controller = new MainFormController();
        }

        [Test]
        public void ListComesFromTheDatabaseWithRuntimeValues()
        {
            DaoFactory.GetSessionDao().AddSession(Session("127.0.0.21", "lab").ToSessionData());
            // The runtime value is written through its own DAO, separately from the session row,
            // and the test reads it only after both update calls have succeeded.
            DaoFactory.GetRuntimeDao().SetLastReceivedCdrTime("127.0.0.21", "12/14/2026 07:35:08");

            Assert.IsTrue(_controller.UpdateSessionListFromDataBase());
            Assert.IsTrue(_controller.UpdateSessionRuntimeValuesFromDatabase());

            var session = _controller.Sessions.Single();
            Assert.AreEqual("lab", session.SiteName);
            Assert.AreEqual("12/14/2026 07:35:08", session.LastReceivedCdrTime);
        }

        [Test]
        public void AddEditAndDeleteChangeTheDatabaseAndTheList()
        {
            var session = Session("127.0.0.21", "lab");
            Assert.IsTrue(_controller.AddSession(session));
            Assert.AreEqual("lab", DaoFactory.GetSessionDao().GetSessionByIp("127.0.0.21").SiteName);
            CollectionAssert.AreEqual(new[] { "127.0.0.21" }, Addresses(_controller));
            // The stored row refuses a second session for the same address.
            Assert.IsFalse(_controller.AddSession(Session("127.0.0.21", "other")));
            // The refused add leaves the list unchanged as well as the table.
            CollectionAssert.AreEqual(new[] { "127.0.0.21" }, Addresses(_controller));

            session.SiteName = "lab2";
            session.CollectTraffic = true;
            Assert.IsTrue(_controller.EditSession(session));
            // The edited row is found again by its address, which stays the key across the edit.
            var stored = DaoFactory.GetSessionDao().GetSessionByIp("127.0.0.21");
            Assert.AreEqual("lab2", stored.SiteName);

            Assert.IsTrue(_controller.DeleteSession(session));
            Assert.IsEmpty(_controller.Sessions);
            Assert.IsEmpty(DaoFactory.GetSessionDao().GetAllSessions());
        }

        [Test]
        public void SortFlipsBetweenAscendingAndDescending()
        {
            _controller.AddSession(Session("127.0.0.22", "b"));
            _controller.AddSession(Session("127.0.0.21", "c"));
            _controller.AddSession(Session("127.0.0.23", "a"));

            // The first Sort on a column gives ascending order and a second Sort on the same
            // column gives descending order.
            _controller.Sort("IpAddress");
            CollectionAssert.AreEqual(new[] { "127.0.0.21", "127.0.0.22", "127.0.0.23" }, Addresses(_controller));
            _controller.Sort("IpAddress");
            CollectionAssert.AreEqual(new[] { "127.0.0.23", "127.0.0.22", "127.0.0.21" }, Addresses(_controller));
            // Switching to a new column sorts ascending again. Sites a, b and c belong to the
            // third, first and second sessions added, so ascending by site name yields the same
            // address order as the descending address sort just before.
            _controller.Sort("SiteName");
            CollectionAssert.AreEqual(new[] { "127.0.0.23", "127.0.0.22", "127.0.0.21" }, Addresses(_controller));
        }

        [Test]
        public void StartStatusAndStopGoThroughTheService()
        {
            var running = Session("127.0.0.24", "run");
            _controller.AddSession(running);
            _controller.AddSession(Session("127.0.0.25", "idle"));

            // Only this session is started; the other is added but never run.
            Assert.IsTrue(_controller.RunSession(running).Success);
            // The half-second pauses space the calls to the service before the status read and
            // before the stop.
            Thread.Sleep(500);
            Assert.IsTrue(_controller.UpdateStatusOfSessions().Success);
            Assert.AreEqual(SessionState.Disconnected, running.Status);
            // Index 1 is the second session added, which the service never ran, so its status
            // stays Unknown.
            Assert.AreEqual(SessionState.Unknown, _controller.Sessions[1].Status);

            Thread.Sleep(500);
            Assert.IsTrue(_controller.StopSession(running).Success);
        }
    }
}
