/*
 * Runs once around this namespace's tests. It stores a persistent session row, writes the input
 * files, launches the main and persistent CallServer processes under mono and only then starts the
 * service manager. Teardown stops the manager before killing both processes. The main server's
 * output is collected into a shared buffer that tests search for protocol messages.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using DBACommon.Logic.Database;
using DBACommon.Logic.Model;
using DBAService.Logic.Manager;
using NUnit.Framework;

namespace DBAService.Test.Manager
{
    /// <summary>
    /// Runs the service as Program does in console mode, for the tests of this namespace, beside the
    /// call-server stand-in at 127.0.0.2 for the live session tests, and one persistent session in
    /// dba.db to a second stand-in, which keeps it connected for the whole run.
    /// </summary>
    [SetUpFixture]
    public class ServiceSetUp
    {
        public const string PersistentCallServer = "127.0.0.3";
        public const string CallServer = "127.0.0.2";
        public const string CdrLines = "N 114 00 A001001 2982 12/06 14:52:03\nN 115 00 A001001 2982 12/06 14:52:30\n";
        public const string TrfLines = "TRF 001 traffic line\n";

        private static Process _callServer;
        private static Process _persistentCallServer;
        /// <summary>
        /// Appended to on the process's output event thread and read by tests on theirs, so both
        /// sides lock it.
        /// </summary>
        private static readonly StringBuilder CallServerOutputText = new StringBuilder();

        private const string CallServerExe = "../../../stubs/CallServer/bin/CallServer.exe ";

        public static string CallServerOutput
        {
            get { lock (CallServerOutputText) return CallServerOutputText.ToString(); }
        }

        [SetUp]
        public void StartService()
        {
            var persistent = new SessionData(PersistentCallServer, "admin", "secret", "dba", "pw", false, 2, true, "site");
            // Deleting first lets the add succeed even when an earlier run left the row behind.
            DaoFactory.GetSessionDao().DeleteSession(persistent);
            DaoFactory.GetSessionDao().AddSession(persistent);
            File.WriteAllText("in.cdr", CdrLines);
            File.WriteAllText("in.trf", TrfLines);
            StartCallServer();
            // The persistent server gets only the CDR file, and its output is not redirected.
            _persistentCallServer = Process.Start("mono", CallServerExe + PersistentCallServer + " in.cdr");
            ServiceManager.Instance.StartManager();
        }

        [TearDown]
        public void StopService()
        {
            ServiceManager.Instance.StopManager();
            StopCallServer();
            _persistentCallServer.Kill();
        }

        public static void StartCallServer()
        {
            // UseShellExecute must be false for RedirectStandardOutput to take effect.
            var start = new ProcessStartInfo("mono", CallServerExe + CallServer + " in.cdr in.trf")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            _callServer = Process.Start(start);
            _callServer.OutputDataReceived += (sender, e) => { lock (CallServerOutputText) CallServerOutputText.AppendLine(e.Data); };
            // The handler is attached before reading starts, so no line is missed.
            _callServer.BeginOutputReadLine();
            // Gives the new process a second before any test uses it, including after a restart.
            System.Threading.Thread.Sleep(1000);
        }

        public static void StopCallServer()
        {
            _callServer.Kill();
            // Waiting for exit keeps a following StartCallServer from overlapping the old process.
            _callServer.WaitForExit();
        }
    }
}
