/*
 * Entry point of the GUI. It prepares the process, refuses to start unless the user is an
 * administrator and no other copy is running, and then runs MainForm until the form closes.
 * BasicSetup runs first, so the version is logged and the unhandled-exception logger is in place
 * before any check runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using DBAGUI.Logic.GUI;
using NLog;

namespace DBAGUI
{
    static class Program
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        [STAThread]
        static void Main()
        {
            BasicSetup();

            // Either failed check shows a message and returns before any form is created.
            if (!IsUserAdministrator())
            {
                MessageBox.Show("DBA Toolkit Manager requires administrator privileges to run.",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            }

            if (IsAlreadyRunning())
            {
                MessageBox.Show("Another instance of DBA Toolkit Manager is already running.",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Determ if another instance of application is running
        /// </summary>
        /// <returns></returns>
        private static bool IsAlreadyRunning()
        {
            var result = false;
            // Lists the processes with this process's name, the running copy included.
            var processList = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // Under Mono the other copies are named after the runtime (mono-sgen), and their
            // command line names the executable.
            var exeName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            var monoCopies = Process.GetProcessesByName("mono-sgen").Count(process => File.Exists("/proc/" + process.Id + "/cmdline") &&
                                                                              File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains(exeName));

            // For example, this copy plus one other give a processList length of 2, and the method
            // returns true.
            if (processList.Length + monoCopies > 1)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Determ if user has administrative privileges
        /// </summary>
        /// <returns>true if user is administrator</returns>
        public static bool IsUserAdministrator()
        {
            bool isAdmin = false;
            // Any exception while reading the identity is logged and treated as not being an
            // administrator.
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                if (user != null)
                {
                    var principal = new WindowsPrincipal(user);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }

            }
            catch (Exception ex)
            {
                Log.ErrorException("Unknown error during user privileges check: ", ex);
            }

            return isAdmin;
        }

        private static void UnhandledExceptionLogger(object sender, UnhandledExceptionEventArgs e)
        {
            Log.ErrorException("Unhandled exception: ", (Exception)e.ExceptionObject);
        }

        private static void BasicSetup()
        {
            // Sets the working folder to the executable's folder, so relative file paths resolve
            // there no matter where the program was launched from.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Registered before anything else, so unhandled exceptions from the checks and from
            // the form are logged.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionLogger;
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Log.Info(String.Format("Product version: {0}", versionInfo.ProductVersion));
        }
    }
}
