using System;
using System.IO;
using System.Text;
using System.Threading;
using DBACommon.Logic.Helper;

using NLog;

namespace DBAService.Logic.FileManagement
{
    /// <summary>
    /// Utility class for file management functions.
    /// </summary>
    class FileMgmtUtils
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Length of the MMddHHmm date prefix, e.g. "05171430" is 8 characters.
        /// </summary>
        private const int MinDataFileNameLength = 8;

        /// <summary>
        /// Thread safe (using cdrMutex/trfMutex) method to move a file.
        /// Locks the mutex to prevent possible errors while creating merge files.
        /// If the mutex pointer is null then the mutex isn't locked.
        /// </summary>
        /// <param name="mutex">Mutex param</param>
        /// <param name="pathFrom">Original path to file.</param>
        /// <param name="pathTo">Target path to file.</param>
        public static void SafeFileMove(Mutex mutex, string pathFrom, string pathTo)
        {
            try
            {
                // A null mutex means the move runs without locking.
                if (mutex != null)
                    mutex.WaitOne();

                Log.Info(string.Format("Moving file: '{0}' -> '{1}'", pathFrom, pathTo));
                // An existing target is never overwritten; the move is skipped and only logged,
                // and the source stays where it was.
                if (!File.Exists(pathTo))
                {
                    File.Move(pathFrom, pathTo);
                }
                else
                {
                    Log.Error(string.Format("File '{0}' already exists, can't move.", pathTo));
                }
            }
            finally
            {
                // Released in finally so that a failing File.Move never leaves the mutex held by
                // this thread.
                if (mutex != null)
                    mutex.ReleaseMutex();
            }

        }

        /// <summary>
        /// Method converts the file date part to DateTime.
        /// E.g. "07071230" -> date "7th Jul 12:30" of the current year.
        /// </summary>
        /// <param name="fileName">File name as a string.</param>
        /// <returns>DateTime created from string.</returns>
        public static DateTime GetFileDateFromFileName(string fileName)
        {
            if (fileName == null)
                throw new ArgumentException("File name is null");

            // This checks the whole string, including any path, so a short name behind a long path
            // passes here and fails in Substring below.
            if (fileName.Length < MinDataFileNameLength)
                throw new ArgumentException(string.Format("File name is too short: {0}", fileName.Length));

            var offset = 0;
            // Skips the directory part, e.g. "/fake/path/05171430.cdr" gives offset 11, the
            // index after the last path delimiter.
            if (fileName.Contains(DbaConstants.PathDelimiter))
                offset = fileName.LastIndexOf(DbaConstants.PathDelimiter, StringComparison.Ordinal) + 1;

            Log.Debug(string.Format("Get file date from file name: {0} ({1})", fileName, offset));

            // The name has no year, so the current year is assumed; a file from late December
            // parsed in January gets the wrong year.
            var year = DateTime.Now.Year;
            var prefix = fileName.Substring(offset, MinDataFileNameLength);
            var month = Int32.Parse(prefix.Substring(0, 2));
            var day = Int32.Parse(prefix.Substring(2, 2));
            var hour = Int32.Parse(prefix.Substring(4, 2));
            var minute = Int32.Parse(prefix.Substring(6, 2));
            // Throws ArgumentOutOfRangeException for impossible values such as month 13, and
            // Int32.Parse throws FormatException for non-digits.
            var date = new DateTime(year, month, day, hour, minute, 0);

            return date;
        }

        /// <summary>
        /// Changes user header file buffer line endings.
        /// </summary>
        /// <param name="buffer">Buffer to convert.</param>
        /// <returns>Buffer with CR LF line endings and without null characters.</returns>
        public static byte[] ConvertLineEndings(byte[] buffer)
        {
            // ASCII decoding turns bytes above 127 into '?', so such bytes do not survive the
            // round trip.
            var bufferString = Encoding.ASCII.GetString(buffer);

            // The order matters: CR LF is first folded to LF so it is not doubled, then lone CR
            // becomes LF, then every LF becomes CR LF. E.g. "a\r\nb\rc\n" gives "a\r\nb\r\nc\r\n".
            var fixedBuffer = bufferString.Replace("\r\n", "\n")
                .Replace("\r", "\n")
                .Replace("\n", "\r\n")
                .Replace("\0", "");

            var fixedBufferBytes = Encoding.ASCII.GetBytes(fixedBuffer);

            return fixedBufferBytes;
        }
    }
}
