using System.Collections.Generic;
using System.IO.Pipes;
using System.Reflection;
using System.Threading.Tasks;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Model;
using DBAGUI.Logic.GUI;
using DBAGUI.Logic.Model;
using NUnit.Framework;

namespace DBAGUI.Test.WCF
{
    /// <summary>
    /// A status call whose pipe the service drops, as a stopping service does.
    /// </summary>
    [TestFixture]
    internal class ServiceInteractionTest
    {
        [Test]
        public void DroppedPipeLeavesTheSessionsUnknown()
        {
            var controller = new MainFormController();
            var session = new SessionInfo { IpAddress = "127.0.0.26", Status = SessionState.Connected };
            controller.Sessions.Add(session);
            Task<BackgroundWorkerResult> call;

            // ServiceUrl points at a pipe of this test's own, away from the service that another
            // fixture hosts in this process; Mono names a pipe by the address's path.
            var settings = (IDictionary<string, string>) typeof(DbaConfiguration)
                .GetProperty("Settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DbaConfiguration.Instance);
            var serviceUrl = settings["ServiceUrl"];
            settings["ServiceUrl"] = "net.pipe://localhost/DBAGUI.Tests/DroppedPipe";
            try
            {
                using (var pipe = new NamedPipeServerStream("DBAGUI.Tests\\DroppedPipe"))
                {
                    call = Task.Run(() => controller.UpdateStatusOfSessions());
                    pipe.WaitForConnection();
                    pipe.ReadByte(); // the unread rest of the request turns the close into a reset
                }
                call.Wait();
            }
            finally
            {
                settings["ServiceUrl"] = serviceUrl;
            }

            Assert.IsFalse(call.Result.Success);
            Assert.AreEqual(SessionState.Unknown, session.Status);
        }
    }
}
