/*
 * NUnit tests that write byte arrays through FileDataWriterImpl.WriteDataToFile into a fresh
 * temporary file and compare the resulting file length with an expected value. Each case gets its
 * own file from SetUp, which is removed when TearDown closes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DBAService.Logic.Data;
using NUnit.Framework;

namespace DBAService.Test.Data
{
    /// <summary>
    /// Test class for FileDataWriterImpl class
    /// </summary>
    [TestFixture]
    public class FileDataWriterImplTest
    {
        #region Static

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Private Properties

        private FileStream ResultFile { get; set; }
        private string     ResultFilePath { get; set; }

        #endregion

        #region Private Fields

        private readonly FileDataWriterImpl _dataWriter = new FileDataWriterImpl();

        #endregion

        #region Tests Initialization and Finalization

        [SetUp]
        public void SetUp()
        {
            ResultFilePath = Path.GetTempFileName();

            Log.Info("Creating tmp file: " + ResultFilePath);

            // Overwrites the file GetTempFileName created; DeleteOnClose removes it when TearDown
            // closes the stream.
            ResultFile = File.Create(ResultFilePath, 4096, FileOptions.DeleteOnClose);
        }

        [TearDown]
        public void TearDown()
        {
            if (null != ResultFile)
            {
                Log.Info("Closing tmp file: " + ResultFilePath);

                ResultFile.Close();
            }
        }

        #endregion

        #region WriteDataToFileTest

        [TestCaseSource("GetDataForWriteDataToFileTest")]
        [Test]
        public void WriteDataToFileTest(byte[] data, int expectedFileLength)
        {
            _dataWriter.WriteDataToFile(ResultFile, data);
            // Flush(true) pushes buffered bytes to disk, so FileInfo reads the length just
            // written.
            ResultFile.Flush(true);

            var finfo = new FileInfo(ResultFilePath);
            Assert.AreEqual(expectedFileLength, finfo.Length);
        }

        /// <summary>
        /// NUnit finds this case source by the name given in TestCaseSource, so renaming it breaks
        /// the test.
        /// </summary>
        public IEnumerable GetDataForWriteDataToFileTest()
        {
            var data = new byte[]
                           {
                               /* Data: */ 0x53, 0x61, 0x6D, 0x70, 0x6C, 0x65, 0x00
                           };

            var data1 = new byte[]
                            {
                                /* Noise: */ 0x44, 0x42, 0x00, 0x41, 0x20, 0x00, 0x0D, 0x32, 0x2E, 0x30, 0x0A, 0x61
                            };

            var data2 = new byte[]
                            {
                                /* Data: */ 0x44, 0x42, 0x41, 0x20, 0x32, 0x2E, 0x30
                            };

            var data3 = new byte[]
                            {
                                /* Clean:   */ 0x44, 0x42, 0x41, 0x0D, 
                                /* R -> CR: */ 0x0D, 
                                /* N -> LF: */ 0x0A, 
                                /* 0x0d:    */ 0x0D
                            };

            var testData = new List<TestCaseData>();

            // Expected lengths do not always match the input: data has 7 bytes but expects 6,
            // data1 and data2 keep 12 and 7, and data3's 7 bytes expect 9, so the writer is
            // expected to drop or add bytes depending on content.
            testData.Add(new TestCaseData(data, 6));
            testData.Add(new TestCaseData(data1, 12));
            testData.Add(new TestCaseData(data2, 7));
            testData.Add(new TestCaseData(data3, 9));

            return testData;
        }

        #endregion
    }
}
