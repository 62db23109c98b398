/*
 * Tests how FileMgmtQuartzJob sorts and merges call record files in a temporary folder. SetUp
 * creates seven empty files, four of them .cdr, and fills three packet-sized buffers with distinct
 * timestamped records. Each test appends buffers to files and calls the job. It then reads
 * detail1.img back and compares it byte by byte with the records it should hold. The expectations
 * show that a file whose record the target already holds adds nothing to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DBACommon.Logic.Configuration;
using DBACommon.Logic.Helper;
using DBAService.Logic.Scheduler;
using NUnit.Framework;


namespace DBAService.Test.Scheduler
{
    /// <summary>
    /// Test <see cref="FileMgmtQuartzJob" />.
    /// </summary>
    [TestFixture]
    internal class FileMgmtQuartzJobTest
    {
        /// <summary>MaxPacketDataSize bytes for message data content.</summary>
        private static readonly byte[] Info1 = new byte[DbaConstants.MaxPacketDataSize];

        private static readonly byte[] Info2 = new byte[DbaConstants.MaxPacketDataSize];

        private static readonly byte[] Info3 = new byte[DbaConstants.MaxPacketDataSize];

        /// <summary>
        /// Seeded from the current millisecond (0 to 999), so the random filler changes between
        /// most runs; the three buffers differ anyway through their time stamps.
        /// </summary>
        private static readonly Random Rand = new Random(DateTime.Now.Millisecond);

        private string _filePath;

        private List<string> _sortedCdrFiles;

        [SetUp]
        public void SetUp()
        {
            // Path.GetTempPath already ends with a separator, so this gives the temp folder, then
            // mergetest, then a trailing delimiter that file names are appended to.
            _filePath = Path.GetTempPath() + "mergetest" + DbaConstants.PathDelimiter;
            if (!Directory.Exists(_filePath))
                Directory.CreateDirectory(_filePath);

            // Create fake files
            string[] filenames = {"05171430.cdr", "05171400.cdr", "05161620.cdr", "05181430.cdr", 
                                  "05171430.abc", "05171400.trf", "detail1.img"};
            // A file that already exists is left as it is rather than emptied.
            foreach (string name in filenames)
            {
                // For testing purposes all of the files are empty
                if (!File.Exists(_filePath + name))
                {
                    // Closing the handle at once lets the tests reopen the file for appending.
                    FileStream file = File.Create(_filePath + name);
                    file.Close();
                }
            }

            // Names start with MMddHHmm, so name order is time order: 05161620, 05171400,
            // 05171430, 05181430. The .abc, .trf and .img files fall outside the *.cdr pattern.
            _sortedCdrFiles = new List<string>
                {
                    _filePath + "05161620.cdr", 
                    _filePath + "05171400.cdr", 
                    _filePath + "05171430.cdr",
                    _filePath + "05181430.cdr"
                };

            // One read of the clock, so the three stamps are exactly one and two seconds apart.
            var now = DateTime.Now;

            // Invariant culture keeps the stamp text the same under any machine locale, and the
            // record text follows it directly. Stamp and text must fit in the buffer with two
            // bytes left for CR LF.
            FillBuffer(Info1, now.ToString(CultureInfo.InvariantCulture) + "N 114 00 A001001 2982    12/06 14:52:03 00:00:14.0                                      &                                                                            000 000  &                                     000      01   ");
            FillBuffer(Info2, now.AddSeconds(1).ToString(CultureInfo.InvariantCulture) + "N 115 00 A001001 2982    12/06 14:52:30 00:00:08.0                                      &                                                                            000 000  &                                     000      01   ");
            FillBuffer(Info3, now.AddSeconds(2).ToString(CultureInfo.InvariantCulture) + "N 116 00 2982    A001096 12/06 14:52:47 00:00:08.0 A105550100000                        &                                                                            000 000  &                                     000      01   "); 
        }

        /// <summary>
        /// Appends bytes: OpenOrCreate keeps existing content and the seek moves to its end, so a
        /// fresh empty file ends up holding exactly the buffer.
        /// </summary>
        private static void WriteBytesToFile(string file, byte[] bytes)
        {
            var fileStream = new FileStream(file, FileMode.OpenOrCreate);
            fileStream.Seek(0, SeekOrigin.End);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Lays out one record: the text at the start, CR LF right after it, CR LF CR LF at the
        /// quarter mark, and random printable bytes (32 to 126) elsewhere. For a 400-byte buffer
        /// the quarter is 100, so bytes 100 to 103 hold CR LF CR LF if the text ends before byte
        /// 100. Break positions that fall inside the text are never written.
        /// </summary>
        private static void FillBuffer(byte[] byteArray, string time)
        {
            var timestamp = System.Text.Encoding.ASCII.GetBytes(time);
            byte[] newLine = System.Text.Encoding.ASCII.GetBytes("\r\n");
            
            for (var i = 0; i < timestamp.Length; i++)
            {
                byteArray[i] = timestamp[i];
            }

            // Fills to the last byte: the merge writes records as ASCII text without NUL bytes.
            for (int j = timestamp.Length; j < byteArray.Length; j++)
            {
                var quarter = byteArray.Length / 4;
                // add new line characters at: end of timestamp and twice at the first quarter of the buffer
                if (j == timestamp.Length || j == quarter || j == quarter + 2)
                {
                    byteArray[j] = newLine[0];
                }
                else if (j == (timestamp.Length + 1) || j == (quarter + 1) || j == (quarter + 3))
                {
                    byteArray[j] = newLine[1];
                }
                else
                {
                    // generate random printable characters
                    byteArray[j] = (byte)Rand.Next(32, 127);
                    
                    // don't make unwanted new lines
                    if (byteArray[j] == 10 || byteArray[j] == 13)
                        byteArray[j]++;
                }
            }
        }

        /// <summary>
        /// The recursive delete removes every file a test wrote, so appended content never carries
        /// into the next test.
        /// </summary>
        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_filePath, true);
            _sortedCdrFiles.Clear();
            _filePath = null;
        }

        /// <summary>
        /// Expects only the four .cdr files, as full paths, in ascending name order.
        /// </summary>
        [Test]
        public void GetSortedFilesTest()
        {
            var quartzJob = new FileMgmtQuartzJob();
            List<string> sortedFiles = quartzJob.GetSortedFiles(_filePath, "*.cdr");
            Assert.AreEqual(4, sortedFiles.Count);
            Assert.AreEqual(_sortedCdrFiles, sortedFiles);
        }

        [Test]
        public void IsMatchFoundTest()
        {
            // create cdr files
            WriteBytesToFile(_filePath + "detail1.img", Info1);
            // The first .cdr holds the same record as detail1.img, the second a different one.
            WriteBytesToFile(_filePath + "05161620.cdr", Info1);
            WriteBytesToFile(_filePath + "05171400.cdr", Info2);
            string processedFilename;
            bool match1 = FileMgmtQuartzJob.IsMatchFound(_filePath + "05161620.cdr", _filePath + "detail1.img",  out processedFilename);
            bool match2 = FileMgmtQuartzJob.IsMatchFound(_filePath + "05171400.cdr", _filePath + "detail1.img", out processedFilename);

            // A match is expected only for the file whose record equals the image content.
            Assert.AreEqual(true, match1);
            Assert.AreEqual(false, match2);
        }

        /// <summary>
        /// MergeOneFile is expected to add nothing for a record the target already holds, and to
        /// append a record it lacks.
        /// </summary>
        [Test]
        public void MergeOneFileTest()
        {
            // create cdr files
            WriteBytesToFile(_filePath + "detail1.img", Info1);
            WriteBytesToFile(_filePath + "05161620.cdr", Info1);
            WriteBytesToFile(_filePath + "05171400.cdr", Info2);
            WriteBytesToFile(_filePath + "05171430.cdr", Info1);

            // Same record as the target: expected to succeed without adding bytes.
            bool merge1 = FileMgmtQuartzJob.MergeOneFile(_filePath + "05161620.cdr", _filePath + "detail1.img");
           
            // Different record: expected to be appended after Info1.
            bool merge2 = FileMgmtQuartzJob.MergeOneFile(_filePath + "05171400.cdr", _filePath + "detail1.img");

            // Opened only after both merges return, so the read sees the final content.
            var fs = new FileStream(_filePath + "detail1.img", FileMode.Open);
            fs.Seek(0, SeekOrigin.Begin);
            var mergeBuffer = new byte[DbaConstants.MaxPacketDataSize * 2];
            var readLen = fs.Read(mergeBuffer, 0, mergeBuffer.Length);
            fs.Close();

            var expBuffer = new byte[DbaConstants.MaxPacketDataSize * 2];

            int iIndex = 0;
            foreach (byte b in Info1)
                expBuffer[iIndex++] = b;

            foreach (byte b in Info2)
                expBuffer[iIndex++] = b;

            Assert.AreEqual(true, merge1);
            Assert.AreEqual(true, merge2);
            // The length and byte checks together require Info2 to follow the first Info1
            // directly, so no second copy of Info1 may sit between them.
            Assert.AreEqual(expBuffer.Length, readLen);
            for (int i = 0; i < readLen; i++)
            {
                Assert.AreEqual(expBuffer[i], mergeBuffer[i]);
            }
        }

        /// <summary>
        /// Merges the whole sorted list into a target that already holds Info1.
        /// </summary>
        [Test]
        public void MergeFilesTest()
        {
            // create cdr files
            WriteBytesToFile(_filePath + "detail1.img", Info1);
            WriteBytesToFile(_filePath + "05161620.cdr", Info1);
            WriteBytesToFile(_filePath + "05171400.cdr", Info2);
            // Two files carry the same Info3 record, to check that it lands in the target only
            // once.
            WriteBytesToFile(_filePath + "05171430.cdr", Info3);
            WriteBytesToFile(_filePath + "05181430.cdr", Info3);

            var quartzJob = new FileMgmtQuartzJob();
            // Sorted order feeds the records Info1, Info2, Info3, Info3.
            List<string> fileList = quartzJob.GetSortedFiles(_filePath, "*.cdr");
            bool result = quartzJob.MergeFiles(fileList, _filePath + "detail1.img");

            var fs = new FileStream(_filePath + "detail1.img", FileMode.Open);
            fs.Seek(0, SeekOrigin.Begin);
            // Room for five packets, more than expected, so any extra appended data would show as
            // a longer read.
            var mergeBuffer = new byte[DbaConstants.MaxPacketDataSize * 5];
            var readLen = fs.Read(mergeBuffer, 0, mergeBuffer.Length);
            fs.Close();
            
            // The expected target is Info1, Info2, Info3: three packets in all.
            var expBuffer = new byte[DbaConstants.MaxPacketDataSize * 3];

            int iIndex = 0;
            foreach (byte b in Info1)
                expBuffer[iIndex++] = b;

            foreach (byte b in Info2)
                expBuffer[iIndex++] = b;

            foreach (byte b in Info3)
                expBuffer[iIndex++] = b;

            Assert.AreEqual(true, result);
            // Three packets read means neither the Info1 file nor the second Info3 file added
            // anything.
            Assert.AreEqual(expBuffer.Length, readLen);
            for (int i = 0; i < readLen; i++)
            {
                Assert.AreEqual(expBuffer[i], mergeBuffer[i]);
            }
        }
    }
}
