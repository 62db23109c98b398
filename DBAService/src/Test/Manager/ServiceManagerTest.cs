using System;
using System.IO;
using System.Linq;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Database;
using DBACommon.Logic.Model;
using DBACommon.Logic.WCF;
using DBAService.Logic.Manager;
using NUnit.Framework;

namespace DBAService.Test.Manager
{
    [TestFixture]
    internal class ServiceManagerTest
    {
        private const string PersistentCallServer = ServiceSetUp.PersistentCallServer;

        /// <summary>
        /// One call through a new client, as the manager and the command line make them. Mono's
        /// named-pipe listener may reset a connection that follows the previous one at once, so
        /// the calls are spaced as a person's would be.
        /// </summary>
        private static T Call<T>(Func<IDbaService, T> call)
        {
            System.Threading.Thread.Sleep(500);
            var factory = ServiceProxy.GetDbaServiceProxy(DbaConfiguration.Instance.ServiceUrl);
            try
            {
                return call(factory.CreateChannel());
            }
            finally
            {
                factory.Close();
            }
        }

        private static bool IsListed(string ipAddress)
        {
            return Call(service => service.GetSessionsStatus()).Keys.Any(session => session.IpAddress == ipAddress);
        }

        [Test]
        public void HelpOptionPrintsHelp()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(new[] { "--HELP" });
            }
            finally
            {
                Console.SetOut(console);
            }
            StringAssert.Contains("--console     runs service in console mode.", output.ToString());
        }

        [Test]
        public void PersistentSessionIsStartedAndListedInStatus()
        {
            Assert.IsTrue(IsListed(PersistentCallServer));
        }

        [Test]
        public void SecondStartForTheSameCallServerIsRefused()
        {
            Assert.IsFalse(Call(service => service.StartLiveSession(DaoFactory.GetSessionDao().GetSessionByIp(PersistentCallServer))));
        }

        [Test]
        public void StartAndStopThroughTheService()
        {
            var session = new SessionData("127.0.0.4", "admin", "secret", "dba", "pw", false, 2, false, "");
            Assert.IsTrue(Call(service => service.StartLiveSession(session)));
            Assert.IsTrue(Call(service => service.StopLiveSession(session)));
            // The session ends once its CONFIG packet has timed out.
            for (int i = 0; i < 20 && IsListed(session.IpAddress); i++)
            {
                System.Threading.Thread.Sleep(1000);
            }
            Assert.IsFalse(IsListed(session.IpAddress));
        }
    }
}
