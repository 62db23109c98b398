using System.Collections.Generic;

namespace DBACommon.Logic.Helper
{
    /// <summary>
    /// Holds a set of constants used in DBA project
    /// </summary>
    public static class DbaConstants
    {
        /// <summary>
        /// Name of DBA service
        /// </summary>
        public static readonly string DbaServiceName = "DBA Toolkit";

        /// <summary>
        /// Description of DBA service
        /// </summary>
        public static readonly string DbaServiceDescription = "Data Buffering and Access";

        /// <summary>
        /// Path delimiter in a file system
        /// </summary>
        public static readonly string PathDelimiter = System.IO.Path.DirectorySeparatorChar.ToString();

        /// <summary>
        /// Prefix for a mutex used for a synchronization of access to Live session data
        /// </summary>
        public static readonly string LiveSessionThreadNamePrefix = "SESSION_";

        /// <summary>
        /// Prefix for a mutex used for a synchronization of access to FTP session data
        /// </summary>
        public static readonly string FtpSessionThreadNamePrefix = "FTP_";

        /// <summary>
        /// Port at SE used for requests from the DBA toolkit
        /// </summary>
        public static readonly int M1ConfigPort = 1929;

        /// <summary>
        /// Default timeout for config ack
        /// </summary>
        public static readonly int ConfigAckDefaultTimeoutMs = 3000;


        /// <summary>
        /// Default timeout for data ack
        /// </summary>
        public static readonly int DataDefaultTimeoutMs = 30000;

        /// <summary>
        /// Default timeout for ping ack
        /// </summary>
        public static readonly int PingAckDefaultTimeoutMs = 2000;

        /// <summary>
        /// Default timeout for ending live sessions
        /// </summary>
        public static readonly int LiveSessionsEndDefaultTimeoutSec = 60;

        /// <summary>
        /// Number of ping attempts after which we consider session as disconnected
        /// </summary>
        public static readonly int MaxPingAttempts = 3;

        /// <summary>
        /// Number of total errors in data collection after which we consider session as disconnected
        /// </summary>
        public static readonly int MaxErrorsInDataCollection = 2;

        /// <summary>
        /// Maximum amount of bytes transported in one data packet
        /// </summary>
        public static readonly short MaxPacketDataSize = 1024;

        /// <summary>
        /// Maximum packet size (packet header size + data size)
        /// </summary>
        public static readonly short MaxPacketSize = 42;

        /// <summary>
        /// Maximum value of seq_num
        /// </summary>
        public static readonly ushort MaxSeqNum = 65500;

        /// <summary>
        /// Wait period for FTP access
        /// </summary>
        public static readonly int FtpSessionFinishWaitPeriod = 2;

        /// <summary>
        /// Default username for SFTP
        /// </summary>
        public static readonly string DefaultSftpUserName = "NT_S_TM_DBA";

        /// <summary>
        /// Default username for FTP
        /// </summary>
        public static readonly string DefaultFtpUserName = "NT_TM_DBA";

        /// <summary>
        /// Default password for FTP
        /// </summary>
        public static readonly string DefaultFtpPassword = "<ftp-password>";

        /// <summary>
        /// Path for CDRs files on CallServer
        /// </summary>
        public static readonly string CallServerDataPath = "u/smp_db";

        /// <summary>
        /// Session subdirectory for DBACollector temporary CDR/TRF files
        /// </summary>
        public static readonly string SessionTempDirectory = "tmp";

        /// <summary>
        /// Session subdirectory for DBACollector restored CDR/TRF files
        /// </summary>
        public static readonly string SessionRestoredDirectory = "restored";

        /// <summary>
        /// Session subdirectory for DBACollector merged CDR/TRF files
        /// </summary>
        public static readonly string SessionDataDirectory = "data";

        /// <summary>
        /// Session subdirectory for DBACollector backed up files
        /// </summary>
        public static readonly string SessionBackupDirectory = "backup";

        /// <summary>
        /// Root folder for a DBA stuff on a win xp (C:\Documents and Settings\All Users\Application Data\DBA)
        /// </summary>
        public static readonly string SessionDataRoot = "DBA";

        /// <summary>
        /// Session subdirectory for DBACollector restored CDR/TRF files
        /// </summary>
        public static readonly string SessionRestoredDataRoot = SessionDataRoot + PathDelimiter + SessionRestoredDirectory;

        /// <summary>
        /// Session subdirectory for DBACollector merged CDR/TRF files
        /// </summary>
        public static readonly string SessionCutOverRoot = SessionDataRoot + PathDelimiter + SessionDataDirectory;

        /// <summary>
        /// Session subdirectory for DBACollector temporary CDR/TRF files
        /// </summary>
        public static readonly string SessionTempRoot = SessionDataRoot + PathDelimiter + SessionTempDirectory;

        /// <summary>
        /// Session subdirectory for DBACollector backed up files
        /// </summary>
        public static readonly string SessionBackupRoot = SessionDataRoot + PathDelimiter + SessionBackupDirectory;

        /// <summary>
        /// Main name of a files containing CDR data received from CallServer
        /// </summary>
        public static readonly string CdrFileName = "dba.cdr";

        /// <summary>
        /// Main name of a files containing TRF data received from CallServer
        /// </summary>
        public static readonly string TrfFileName = "dba.trf";

        /// <summary>
        /// Main name of a filess containing TRF data received from ElementManager
        /// </summary>
        public static readonly List<string> ElementManagerTrfFileNames = new List<string>(new[] { "em.trf", "dbaem.trf" });

        /// <summary>
        /// Extension of a files containing CDR data received from CallServer
        /// </summary>
        public static readonly string CallServerCdrFileExt = ".cdr";

        /// <summary>
        /// Extension of a files containing TRF data received from CallServer
        /// </summary>
        public static readonly string CallServerTrfFileExt = ".trf";

        /// <summary>
        /// Extension of a files containing merged CDR data received from the toolkit
        /// </summary>
        public static readonly string LocalCdrFileExt = ".dba" + CallServerCdrFileExt;

        /// <summary>
        /// Extension of a files containing merged TRF data received from the toolkit
        /// </summary>
        public static readonly string LocalTrfFileExt = ".dba" + CallServerTrfFileExt;

        /// <summary>
        /// Default (updated continuously by the toolkit) extension of a CDR files
        /// </summary>
        public static readonly string CdrDefaultFile = "current" + LocalCdrFileExt;

        /// <summary>
        /// Default (updated continuously by the toolkit) extension of a TRF files
        /// </summary>
        public static readonly string TrfDefaultFile = "current" + LocalTrfFileExt;

        /// <summary>
        /// Final name for a CDR files after switching from "in progress" to a "new" one
        /// </summary>
        public static readonly string CdrFinalFile = "detail1.img";

        /// <summary>
        /// Final name for a TRF files after switching from "in progress" to a "new" one
        /// </summary>
        public static readonly string TrfFinalFile = "traffic.dmp";

        /// <summary>
        /// Maximum number of CDR/TRF files which is allowed to copy to the one DBA server
        /// </summary>
        public static readonly uint FileMgmtBackupFilesCount = 10;

        /// <summary>
        /// Default prefix for a job ID
        /// </summary>
        public static readonly string DefaultMergeJobPrefix = "mergeJob_";

        /// <summary>
        /// Name of a job used for DBA sessions watching
        /// </summary>
        public static readonly string SessionWatcherJobName = "sessionWatcher";

        /// <summary>
        /// Default prefix for a merge/watcher job trigger
        /// </summary>
        public static readonly string DefaultMergeTriggerPrefix = "mergeTrigger_";

        /// <summary>
        /// Name of a job parameter for SE IP address
        /// </summary>
        public static readonly string MergeJobParameterName = "ipAddress";

        /// <summary>
        /// Name of a DBA job trigger for a session watcher
        /// </summary>
        public static readonly string SessionWatcherTriggerName = "sessionWatcherTrigger";

        /// <summary>
        /// Search pattern used for fetching "current" CDR and TRF files
        /// </summary>
        public static readonly string CurrentFilesSearchPattern = "current*";

        /// <summary>
        /// Search pattern used for fetching backed up CDR files
        /// </summary>
        public static readonly string CdrBackupFilesSearchPattern = CdrFinalFile + ".*";

        /// <summary>
        /// Search pattern used for fetching backed up TRF files
        /// </summary>
        public static readonly string TrfBackupFilesSearchPattern = TrfFinalFile + ".*";


        /// <summary>
        /// Maximum files count used for session file backupping. Count is the same for CDR
        /// and TRF files.
        /// </summary>
        public static readonly int MaxBackupFiles = 10;

        /// <summary>
        /// Measured in milliseconds: 2000 ms is 2 seconds.
        /// </summary>
        public static readonly int ClientNotificationWaitTimeoutMs = 2000;

        /// <summary>
        /// Plain int copies of the MaxLength values, for sizing buffers and checking lengths at
        /// runtime.
        /// </summary>
        public static readonly int MaxLoginLength = (int)MaxLength.MaxLoginLength;
        public static readonly int MaxPasswordLength = (int)MaxLength.MaxPasswordLength;
        public static readonly int MaxFileLength = (int)MaxLength.MaxFileLength;

        /// <summary>
        /// These limits live in an enum because BytesStartIndexes in both packet classes needs them
        /// in constant expressions, and static readonly fields cannot be used there. Changing a
        /// value here resizes the packet buffers and shifts every later byte offset. For example,
        /// the config packet password starts at 6 + 11 = 17 and the uncollected file at 17 + 16 =
        /// 33.
        /// </summary>
        public enum MaxLength
        {
            /// <summary>
            /// A login may fill all 11 bytes; the setter does not require a trailing zero byte, and
            /// shorter values are zero-padded.
            /// </summary>
            MaxLoginLength = 11,
            /// <summary>
            /// Same rule as the login: up to 16 bytes, no required terminator, zero-padded when
            /// shorter.
            /// </summary>
            MaxPasswordLength = 16,
            /// <summary>
            /// Unlike login and password, a 9-byte file name is accepted only if its last byte is
            /// 0. At most 8 meaningful bytes get through: 8 bytes are accepted, 9 bytes ending in 0
            /// are accepted, and 9 bytes ending otherwise, or 10 bytes, throw.
            /// </summary>
            MaxFileLength = 9
        }
    }
}
