using System.IO.Pipes;
using System.Threading.Tasks;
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

            // Mono names the pipe of ServiceUrl (net.pipe://localhost/DBAService/DbaService) by its path.
            using (var pipe = new NamedPipeServerStream("DBAService\\DbaService"))
            {
                call = Task.Run(() => controller.UpdateStatusOfSessions());
                pipe.WaitForConnection();
                pipe.ReadByte(); // the unread rest of the request turns the close into a reset
            }

            Assert.IsFalse(call.Result.Success);
            Assert.AreEqual(SessionState.Unknown, session.Status);
        }
    }
}
