/*
 * Sets the working directory to the executable's folder and registers a console logger for
 * unhandled exceptions, then builds the report and prints its file name.
 */
using System;
using System.IO;
using System.Reflection;

namespace DBASupport
{
    class Program
    {
        static void Main()
        {
            BasicSetup();
            string reportName = Logic.ReportHelper.CreateBugReport();
            // Null means no archive was saved and the error was already printed.
            if (reportName != null)
                Console.Out.WriteLine("Created bug report: {0}", reportName);
        }

        private static void UnhandledExceptionLogger(object sender, UnhandledExceptionEventArgs e)
        {
            Console.Out.WriteLine(e.ExceptionObject);
        }

        private static void BasicSetup()
        {
            // ReportHelper resolves the template file and the parent folder relative to this
            // directory, so it must be set before CreateBugReport runs.
            Environment.CurrentDirectory = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location);
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionLogger;

            Console.Out.WriteLine("Bug report creation tool");
        }
    }
}
