/*
 * Appends a packet's payload to its session's CDR or traffic file, converting line endings before
 * the bytes are written.
 */
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;
using DBACommon.Logic.Packet;
using NLog;
using System;
using System.IO;
using System.Linq;
using DBAService.Logic.FileManagement;

namespace DBAService.Logic.Data
{
    class FileDataWriterImpl : IDataWriter
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public void WriteData(SessionData sessionData, DBADataPacket packet)
        {
            string curFileSavePath = FilePathHelper.GetSessionFilePath(sessionData, true);
            // Any data type other than Cdr goes to the traffic file, so unknown types are not
            // rejected.
            string filePath = curFileSavePath + (packet.DataType == (ushort) DataType.Cdr ? DbaConstants.CdrDefaultFile
                : DbaConstants.TrfDefaultFile);
            FileStream writer = null;
            try
            {
                // Append creates the file when it does not exist yet; each packet opens and closes
                // the file anew.
                writer = new FileStream(filePath, FileMode.Append);
                // Convert EOL
                byte[] dataArray = packet.Data.ToArray();
                WriteDataToFile(writer, dataArray);

                // The logged count is the payload size before line-ending conversion, so it can
                // differ from the number of bytes actually written.
                Log.Debug(string.Format("{0} bytes written to {1}", dataArray.Length, filePath));
            }
            catch (IOException e)
            {
                // Only IOException is swallowed here; any other exception propagates after the
                // finally block has closed the stream.
                Log.ErrorException("Error during data write: ", e);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        public void WriteDataToFile(FileStream stream, byte[] data)
        {
            byte [] dataArray = FileMgmtUtils.ConvertLineEndings(data);
            stream.Write(dataArray, 0, dataArray.Length);
        }
    }
}
