/*
 * Entry point for the service. With no arguments it hands a Program instance to the service
 * control manager, whose OnStart and OnStop start and stop the shared ServiceManager; with
 * arguments it runs one support command, such as console mode or installing or removing the
 * service. BasicSetup runs first on either path: it moves the working directory to the
 * executable's folder, installs the unhandled-exception logger and logs the product version.
 */
using DBAService.Logic.Install;
using DBAService.Logic.Manager;
using DBACommon.Logic.Helper;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace DBAService
{
    class Program : ServiceBase
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public Program()
        {
            // Must match the name the installer registers; both take the same constant.
            ServiceName = DbaConstants.DbaServiceName;
        }

        /// <summary>
        /// Command-line options are handled when given; without arguments, as when started by the
        /// service control manager or mono-service, it runs as a service. Unknown options do
        /// nothing.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                BasicSetup();

                // All arguments are joined without separators and lower-cased, so only one option
                // given alone matches: --Console becomes --console, while --help --console becomes
                // --help--console and runs nothing.
                string firstArg = string.Concat(args).ToLower();
                // Element zero of the command line is the program path, which is passed to the
                // install helpers.
                string execFilePath = Environment.GetCommandLineArgs()[0];

                switch (firstArg)
                {
                    case "--help":
                        ShowHelp();
                        break;
                    case "--console":
                        RunAsConsole();
                        break;
                    case "--install":
                        Log.Info("Register windows service");
                        InstallHelper.InstallService(execFilePath);
                        break;
                    case "--uninstall":
                        Log.Info("Unregister windows service");
                        InstallHelper.UninstallService(execFilePath);
                        break;
                }
            }
            else
            {
                // Run as windows service
                Run(new Program());
            }
        }

        // Run on console window (For testing)
        public static void RunAsConsole()
        {
            Log.Info("Starting DBAService (console mode)...");
            ServiceManager.Instance.StartManager();
            Console.WriteLine("Press ENTER to terminate the service...");
            // Blocks until ENTER is pressed, so the manager runs for as long as the console waits
            // here.
            Console.ReadLine();

            Log.Info("Stopping DBAService (console mode)...");
            ServiceManager.Instance.StopManager();
            // Removes the handler that BasicSetup added, so exceptions after the stop are no
            // longer logged by it.
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionLogger;
            Console.WriteLine("Press ENTER to close this console...");
            Console.ReadLine();
        }

        // Shows help to user
        public static void ShowHelp()
        {
            Console.WriteLine("DBA Service Help");
            Console.WriteLine("-----------------");
            Console.WriteLine(" ");
            Console.WriteLine("Options:");
            Console.WriteLine("  --help        prints this message.");
            Console.WriteLine("  --install     registers windows service.");
            Console.WriteLine("  --uninstall   unregisters windows service.");
            Console.WriteLine("  --console     runs service in console mode.");
            Console.WriteLine(" ");
            Console.WriteLine("Note! Above commands should be used by support people only!");
        }

        private static void UnhandledExceptionLogger(object sender, UnhandledExceptionEventArgs e)
        {
            Log.ErrorException("Unhandled exception: ", (Exception)e.ExceptionObject);
        }

        private static void BasicSetup()
        {
            // Required to run as windows service
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Register unhandled exception handler
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionLogger;

            // Log product version for log
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Log.Info(string.Format("Product version: {0}", versionInfo.ProductVersion));
        }

        protected override void OnStart(string[] args)
        {
            // Setup runs here because Main skips it when the service is started without arguments.
            base.OnStart(args);
            BasicSetup();

            // Windows service entry point
            Log.Info("Starting DBAService (windows service mode)...");
            // The service control manager sees the service as started only after OnStart returns,
            // so StartManager's run time adds to the start time.
            ServiceManager.Instance.StartManager();
            Log.Info("Started DBAService (windows service mode).");
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Windows service stop
            Log.Info("Stopping DBAService (windows service mode)...");
            ServiceManager.Instance.StopManager();
            Log.Info("Stopped DBAService (windows service mode).");
        }
    }
}
