/*
 * Tests the service's SessionManager and both file-transfer clients against the local call server
 * and file servers that ServiceSetUp runs. Transfer tests reset the remote folder with a stamped
 * pair plus two files to keep, then check what was fetched and what remains. Live tests start a
 * session and poll its status and files until a deadline, then stop it and read the runtime values
 * stored through the DAO. Merge tests lay out a session folder, trigger the scheduled merge job
 * and inspect the final file and its backups.
 */
using System;
using System.IO;
using System.Linq;
using DBACommon.Logic.Database;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;
using DBAService.Logic.FileTransfer;
using DBAService.Logic.Manager;
using NLog;
using NLog.Targets;
using NUnit.Framework;

namespace DBAService.Test.Manager
{
    /// <summary>
    /// The live session's path against the call-server stand-in and its file servers
    /// (stubs/callserver-files.sh: user dba, password pw).
    /// </summary>
    [TestFixture]
    internal class LiveSessionTest
    {
        private const string CallServer = ServiceSetUp.CallServer;
        /// <summary>
        /// The tests read and write this folder directly while the file servers serve it, so both
        /// must see the same path.
        /// </summary>
        private const string RemoteDataPath = "/home/dba/u/smp_db";

        private static SessionManager Manager
        {
            get { return ServiceManager.Instance.SessionManager; }
        }

        private static SessionData Session(string ipAddress, bool sftp)
        {
            return new SessionData(ipAddress, "admin", "secret", "dba", "pw", sftp, 3, false, "");
        }

        private static SessionRuntimeData Status(string ipAddress)
        {
            // Yields null when the manager lists no session at that address, which the stop checks
            // wait for.
            return Manager.GetAllSessionsStatus().Where(item => item.Key.IpAddress == ipAddress)
                .Select(item => item.Value).FirstOrDefault();
        }

        private static void WaitFor(Func<bool> condition, int seconds)
        {
            // Makes up to seconds × 2 checks half a second apart and stops early once the
            // condition holds; for example, 30 gives at most 60 sleeps. The final assert checks
            // the condition once more.
            for (int i = 0; i < seconds * 2 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(500);
            }
            Assert.IsTrue(condition());
        }

        private static string SessionFile(string ipAddress, string name)
        {
            return FilePathHelper.GetSessionFilePath(ipAddress, true) + name;
        }

        /// <summary>
        /// Lays the call server's folder out on its own: one left-over pair dated now, with the two files
        /// that the clients leave alone.
        /// </summary>
        private static string SeedRemoteFiles()
        {
            // Emptying the folder first makes the counts below depend only on the four files
            // written here.
            foreach (string file in Directory.GetFiles(RemoteDataPath))
            {
                File.Delete(file);
            }
            // The MMddHHmm format gives an eight-digit name for the current minute.
            string stamp = DateTime.Now.ToString("MMddHHmm");
            File.WriteAllText(Path.Combine(RemoteDataPath, stamp + ".cdr"), "restored cdr\n");
            File.WriteAllText(Path.Combine(RemoteDataPath, stamp + ".trf"), "restored trf\n");
            File.WriteAllText(Path.Combine(RemoteDataPath, "dba.cdr"), "stays\n");
            File.WriteAllText(Path.Combine(RemoteDataPath, "em.trf"), "stays\n");
            // The folders that the session makes when it starts.
            foreach (var folder in new[] { FilePathHelper.GetSessionTempFilePath(CallServer, false), FilePathHelper.GetRestoredFilesPath(CallServer, false),
                                           FilePathHelper.GetSessionCutOverFilePath(CallServer, false), FilePathHelper.GetSessionBackupFilesPath(CallServer, false) })
            {
                // CreateDirectory does nothing for a folder that already exists, so reseeding
                // between clients is harmless.
                Directory.CreateDirectory(folder);
            }
            return stamp;
        }

        private static void AssertTransferred(IDbaFtpClient client)
        {
            string stamp = SeedRemoteFiles();
            client.OpenConnection();
            // Only the stamped pair is counted; dba.cdr and em.trf are not fetched.
            Assert.AreEqual(2, client.GetCdrAndTrfFiles());
            client.CloseConnection();

            string restored = FilePathHelper.GetRestoredFilesPath(CallServer, true);
            Assert.AreEqual("restored cdr\n", File.ReadAllText(restored + stamp + ".cdr"));
            Assert.AreEqual("restored trf\n", File.ReadAllText(restored + stamp + ".trf"));
            // Only the two untouched files remain remotely, which shows the fetched pair was
            // deleted after download.
            CollectionAssert.AreEquivalent(new[] { "dba.cdr", "em.trf" },
                Directory.GetFiles(RemoteDataPath).Select(Path.GetFileName));
        }

        [Test]
        public void FtpTransferFetchesAndDeletesTheLeftOverFiles()
        {
            AssertTransferred(new DbaFtpClient(CallServer, "dba", "pw"));
        }

        [Test]
        public void SftpTransferFetchesAndDeletesTheLeftOverFiles()
        {
            AssertTransferred(new DbaSftpClient(CallServer, "dba", "pw"));
        }
    
        /// <summary>
        /// The transfer thread is interrupted as a download starts, as FileTransferSession does when
        /// a transfer takes too long: the transfer ends and the remote files stay for the next one.
        /// </summary>
        [Test]
        public void InterruptedTransferKeepsTheRemoteFiles()
        {
            // This NLog target interrupts the thread that writes a message starting with "Getting
            // remote file", which is the point where a download begins.
            var interrupt = new MethodCallTarget("interrupt", (info, args) =>
            {
                if (info.FormattedMessage.StartsWith("Getting remote file"))
                    System.Threading.Thread.CurrentThread.Interrupt();
            });
            // Existing loggers are reconfigured so they pick up the new rule. The finally block
            // removes the target again, so later tests are not interrupted.
            LogManager.Configuration.AddRuleForAllLevels(interrupt);
            LogManager.ReconfigExistingLoggers();
            try
            {
                // The same check runs for FTP and then SFTP, with the remote folder reseeded
                // before each.
                foreach (IDbaFtpClient client in new IDbaFtpClient[] { new DbaFtpClient(CallServer, "dba", "pw"), new DbaSftpClient(CallServer, "dba", "pw") })
                {
                    SeedRemoteFiles();
                    client.OpenConnection();
                    Assert.Throws<System.Threading.ThreadInterruptedException>(() => client.GetCdrAndTrfFiles());
                    client.CloseConnection();
                    // All four seeded files remain, so no remote file was deleted before the
                    // download completed.
                    Assert.AreEqual(4, Directory.GetFiles(RemoteDataPath).Length);
                }
            }
            finally
            {
                LogManager.Configuration.RemoveTarget("interrupt");
                LogManager.ReconfigExistingLoggers();
            }
        }

        [Test]
        public void LiveDataReachesTheCurrentFilesAndStopSavesTheRuntimeValues()
        {
            Manager.StartLiveSession(Session(CallServer, false));
            string cdr = SessionFile(CallServer, DbaConstants.CdrDefaultFile);
            string trf = SessionFile(CallServer, DbaConstants.TrfDefaultFile);
            // Waits up to 30 seconds for the traffic file to exist with content, which is the last
            // data the checks below need.
            WaitFor(() => File.Exists(trf) && File.ReadAllText(trf).Length > 0, 30);

            Assert.AreEqual(SessionState.Connected, Status(CallServer).Status);
            // The call server's lines end in \n and the session's files hold them with \r\n, so
            // the expected text is converted before comparing.
            Assert.AreEqual(ServiceSetUp.CdrLines.Replace("\n", "\r\n"), File.ReadAllText(cdr));
            Assert.AreEqual(ServiceSetUp.TrfLines.Replace("\n", "\r\n"), File.ReadAllText(trf));
            StringAssert.Contains("DATA 3 (Trf) acked", ServiceSetUp.CallServerOutput);

            Manager.StopLiveSession(Session(CallServer, false));
            // A session drops out of the manager's status list once it has ended, so null marks
            // the stop as complete.
            WaitFor(() => Status(CallServer) == null, 40);
            var runtime = DaoFactory.GetRuntimeDao();
            Assert.IsNotEmpty(runtime.GetLastReceivedCdrTime(CallServer));
            Assert.IsNotEmpty(runtime.GetLastReceivedTrfTime(CallServer));
            // Only the first six characters are compared, giving month, day and hour in the same
            // MMddHH form.
            Assert.AreEqual(DateTime.Now.ToString("MMddHH"), runtime.GetLastSessionEndDate(CallServer).Substring(0, 6));
        }

        [Test]
        public void PingKeepsTheSessionUpUntilTheCallServerStops()
        {
            // The final true asks for SFTP transfers; live data still comes from the same call
            // server.
            Manager.StartLiveSession(Session(CallServer, true));
            WaitFor(() => Status(CallServer) != null && Status(CallServer).LastReceivedTrfTime.Length > 0, 30);
            WaitFor(() => ServiceSetUp.CallServerOutput.Contains("PING"), 45);
            Assert.AreEqual(SessionState.Connected, Status(CallServer).Status);

            // After the call server is killed, the session must drop out of the status list within
            // 90 seconds. The finally block restarts the server for the tests that follow.
            ServiceSetUp.StopCallServer();
            try
            {
                WaitFor(() => Status(CallServer) == null, 90);
            }
            finally
            {
                ServiceSetUp.StartCallServer();
            }
        }

        /// <summary>
        /// Lays out a session folder and has the service run its merge job through Quartz, as it
        /// does after a file transfer.
        /// </summary>
        private static void RunMergeJob(string ipAddress, string restored)
        {
            Directory.CreateDirectory(FilePathHelper.GetRestoredFilesPath(ipAddress, false));
            Directory.CreateDirectory(FilePathHelper.GetSessionCutOverFilePath(ipAddress, false));
            Directory.CreateDirectory(FilePathHelper.GetSessionBackupFilesPath(ipAddress, false));
            // The final file holds rec A and the current file holds rec C. The restored file is
            // named for the current minute and holds the caller's text.
            File.WriteAllText(SessionFile(ipAddress, DbaConstants.CdrFinalFile), "rec A\r\n");
            File.WriteAllText(SessionFile(ipAddress, DbaConstants.CdrDefaultFile), "rec C\r\n");
            File.WriteAllText(FilePathHelper.GetRestoredFilesPath(ipAddress, true) + DateTime.Now.ToString("MMddHHmm") + ".cdr", restored);

            var session = Session(ipAddress, false);
            // The job is created before OnFtpComplete fires, and the finally block always deletes
            // it so the next merge test can create it again.
            Manager.CreateSchedulerJob(session);
            Manager.OnFtpComplete(new FileTransferSession(session));
            try
            {
                // The merge counts as done once the current file is gone and the cut-over and
                // restored folders are empty.
                WaitFor(() => !File.Exists(SessionFile(ipAddress, DbaConstants.CdrDefaultFile))
                              && Directory.GetFiles(FilePathHelper.GetSessionCutOverFilePath(ipAddress, false)).Length == 0
                              && Directory.GetFiles(FilePathHelper.GetRestoredFilesPath(ipAddress, false)).Length == 0, 20);
                // Gives the job one more second after those files are gone before the callers read
                // the final file and backups.
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                Manager.DeleteSchedulerJob(session);
            }
        }

        private static void RemoveSessionFolder(string ipAddress)
        {
            // The relative path is resolved against the working directory, where session folders
            // are named by address.
            if (Directory.Exists(ipAddress))
            {
                Directory.Delete(ipAddress, true);
            }
        }

        [Test]
        public void MergeJobAppendsRestoredThenCurrentRecordsOnceAndBacksUp()
        {
            RemoveSessionFolder("127.0.0.9");
            RunMergeJob("127.0.0.9", "rec A\r\n\r\nrec B\r\n");

            // Worked example: the final file "rec A", plus the restored "rec A, blank, rec B",
            // plus the current "rec C" becomes "rec A, blank, rec B, rec C". The restored rec A is
            // not added twice, the blank line stays, and rec C is appended once.
            Assert.AreEqual("rec A\r\n\r\nrec B\r\nrec C\r\n", File.ReadAllText(SessionFile("127.0.0.9", DbaConstants.CdrFinalFile)));
            var backups = Directory.GetFiles(FilePathHelper.GetSessionBackupFilesPath("127.0.0.9", false));
            Assert.AreEqual(1, backups.Length);
            // The single backup is the final file as it stood before the merge.
            Assert.AreEqual("rec A\r\n", File.ReadAllText(backups[0]));
        }

        [Test]
        public void BackupCleanupKeepsTheNewestBackups()
        {
            RemoveSessionFolder("127.0.0.8");
            string backupPath = FilePathHelper.GetSessionBackupFilesPath("127.0.0.8", true);
            Directory.CreateDirectory(backupPath);
            for (int i = 0; i < 12; i++)
            {
                // Twelve old backups are written with two-digit counters 00 to 11 at the end of
                // the suffix, so they sort in that order.
                File.WriteAllText(string.Format("{0}{1}.2026010100{2:00}", backupPath, DbaConstants.CdrFinalFile, i), "old");
            }

            RunMergeJob("127.0.0.8", "rec B\r\n");

            var kept = Directory.GetFiles(backupPath).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToList();
            // Twelve old backups plus the new one make thirteen, and the expected first name shows
            // that 00, 01 and 02 are removed. That leaves 03 to 11 plus the new backup, so
            // MaxBackupFiles is ten.
            Assert.AreEqual(DbaConstants.MaxBackupFiles, kept.Count);
            Assert.AreEqual(DbaConstants.CdrFinalFile + ".202601010003", kept[0]);
            // The new backup's suffix starts with today's yyyyMMdd and has four more characters,
            // so it sorts last at index nine.
            Assert.AreEqual(DbaConstants.CdrFinalFile + "." + DateTime.Now.ToString("yyyyMMdd"), kept[9].Substring(0, kept[9].Length - 4));
        }
    }
}
