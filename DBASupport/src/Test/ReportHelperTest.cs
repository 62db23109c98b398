/*
 * Builds a fresh temporary tree for each test, with every file holding its own relative path, and
 * runs ReportHelper from its Tools folder. The tests check the zip entries, the case of a missing
 * log folder, and which folder names count as data folders. Teardown restores the working
 * directory before deleting the tree.
 */
using System;
using System.IO;
using System.Linq;
using DBASupport.Logic;
using Ionic.Zip;
using NUnit.Framework;

namespace DBASupport.Test
{
    [TestFixture]
    internal class ReportHelperTest
    {
        private string _root;
        private string _currentDirectory;

        /// <summary>
        /// Lays out a folder as bin/ is laid out, and runs from its Tools folder as the tool does.
        /// </summary>
        [SetUp]
        public void SetUp()
        {
            _currentDirectory = Environment.CurrentDirectory;
            // The GUID keeps each test's tree separate.
            _root = Path.Combine(Path.GetTempPath(), "dbasupport-" + Guid.NewGuid().ToString("N"));
            foreach (var folder in new[] { "log", "Tools", Path.Combine("127.0.0.2", "DBA") })
            {
                Directory.CreateDirectory(Path.Combine(_root, folder));
            }
            foreach (var file in new[] { "dba.db", Path.Combine("log", "DBAService.exe.log"), "DBAService.exe.config",
                                         Path.Combine("Tools", "BugReportTemplate.txt"), Path.Combine("127.0.0.2", "DBA", "current.dba.cdr") })
            {
                File.WriteAllText(Path.Combine(_root, file), file);
            }
            Environment.CurrentDirectory = Path.Combine(_root, "Tools");
        }

        [TearDown]
        public void TearDown()
        {
            // The working directory lies inside the tree, so it is restored before the tree is
            // deleted.
            Environment.CurrentDirectory = _currentDirectory;
            Directory.Delete(_root, true);
        }

        [Test]
        public void ReportHoldsTemplateDatabaseLogsSettingsToolsAndDataFolders()
        {
            string report = ReportHelper.CreateBugReport();

            using (var archive = ZipFile.Read(report))
            {
                var names = archive.EntryFileNames.ToList();
                // A subset check lets the report hold more entries. The template sits at the
                // archive root, and the other files sit under files/ with paths relative to the
                // tree's root.
                CollectionAssert.IsSubsetOf(new[] { "BugReportTemplate.txt", "files/dba.db", "files/log/DBAService.exe.log",
                    "files/DBAService.exe.config", "files/Tools/BugReportTemplate.txt", "files/127.0.0.2/DBA/current.dba.cdr" }, names);
            }
        }

        [Test]
        public void NoReportWithoutTheLogFolder()
        {
            Directory.Delete(Path.Combine(_root, "log"), true);

            // With no log folder, no file exists at the path that CreateBugReport returns.
            Assert.IsFalse(File.Exists(ReportHelper.CreateBugReport()));
        }

        [Test]
        public void OnlyFoldersNamedLikeAddressesAreData()
        {
            Assert.IsTrue(ReportHelper.IsDataDirectory("127.0.0.2"));
            Assert.IsFalse(ReportHelper.IsDataDirectory("Tools"));
            // A dotted name with three parts is refused, while four parts naming an address are
            // accepted.
            Assert.IsFalse(ReportHelper.IsDataDirectory("1.2.3"));
        }
    }
}
