using System;
using System.IO;
using Ionic.Zip;

namespace DBASupport.Logic
{
    /// <summary>
    /// Contains methods used to create and manage bug reports.
    /// </summary>
    class ReportHelper
    {
        /// <summary>
        /// The folder above Tools, where the programs, dba.db and log live, with the platform's
        /// path separator.
        /// </summary>
        private static readonly string ParentPath = ".." + Path.DirectorySeparatorChar;

        /// <summary>
        /// Creates a DBA bug report.
        /// </summary>
        /// <returns>String containing the path to the created report, or null when it failed</returns>
        public static string CreateBugReport()
        {
            var bugReport = GetReportName();
            try
            {
                // Entries are only read from disk when Save runs, so a missing file may fail there
                // rather than at its Add call.
                using (var archive = new ZipFile())
                {
                    archive.AddFile("BugReportTemplate.txt");

                    // Add files
                    archive.AddFile(ParentPath + "dba.db", "files");

                    // Add log files
                    archive.AddDirectory(ParentPath + "log", @"files\log");
                    var logFiles = Directory.GetFiles(ParentPath, "*.log", SearchOption.TopDirectoryOnly);
                    foreach (string file in logFiles)
                    {
                        archive.AddFile(file, "files");
                    }

                    // Add configuration files
                    var configFiles = Directory.GetFiles(ParentPath, "*exe.config", SearchOption.TopDirectoryOnly);
                    foreach (string file in configFiles)
                    {
                        archive.AddFile(file, "files");
                    }

                    // Add Tools
                    archive.AddDirectory(ParentPath + "Tools", @"files\Tools");

                    // Add data directories
                    var dirs = Directory.GetDirectories(ParentPath);
                    foreach (string dir in dirs)
                    {
                        string dirName = dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        if (IsDataDirectory(dirName))
                        {
                            archive.AddDirectory(dir, @"files\" + dirName);
                        }

                    }

                    archive.Save(bugReport);
                }
            }
            catch (IOException e)
            {
                // Failures are printed and no name is returned, since no archive was saved.
                Console.Out.WriteLine("Bug report failed, data loss may occur. {0}", e.ToString());
                bugReport = null;
            }
            catch (SystemException e)
            {
                // This makes debugging easier
                Console.Out.WriteLine("Unknown exception during report creation. {0}", e);
                bugReport = null;
            }

            return bugReport;
        }

        /// <summary>
        /// True if the given directory path is pattern and maybe could be used as data store.
        /// Based on length.
        /// </summary>
        /// <param name="directoryPath">Path to directory</param>
        /// <returns>True if directory is pattern</returns>
        public static bool IsDataDirectory(string directoryPath)
        {
            bool dataDirectory = false;
            
            try
            {
                string[] dirParts = directoryPath.Split(new[] { '.' });

                if (dirParts.Length == 4)
                {
                    dataDirectory = true;
                }  
            }
            catch
            {
                dataDirectory = false;
            }

            return dataDirectory;
        }

        /// <summary>
        /// Returns bug report name.
        /// </summary>
        /// <returns>Filename</returns>
        public static string GetReportName()
        {
            var time = DateTime.Now;
            // Day-first date plus time to the second, e.g. bugreport_05032024_142301.zip; two runs
            // in the same second get the same name.
            return String.Format("bugreport_{0:ddMMyyyy}_{0:HHmmss}.zip", time);
        }
    }
}
