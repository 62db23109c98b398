/*
 * Editable GUI view of one stored session that converts to and from the shared SessionData record.
 * Reading a SessionData unpacks its DataType bit mask into CollectCdr and CollectTraffic and
 * infers UseDefaultCredentials from the FTP login, and ToSessionData packs the flags back. Status
 * and the two last-received times exist only on this side: the controller fills them in later, and
 * they are never written to SessionData. UseDefaultCredentials is not written back either.
 */
using System.Text;
using DBACommon.Logic.Data.Packet;
using DBACommon.Logic.Helper;
using DBACommon.Logic.Model;

namespace DBAGUI.Logic.Model
{
    public class SessionInfo
    {
        /// <summary>
        /// Starts a blank session with empty strings rather than nulls, so ToString prints empty
        /// fields. ReconnectOnStartup keeps its default of false.
        /// </summary>
        public SessionInfo()
        {
            IpAddress = "";
            Login = "";
            Password = "";
            FtpUsername = "";
            FtpPassword = "";
            CollectCdr = false;
            CollectTraffic = false;
            UseDefaultCredentials = false;
            UseSftp = false;
            
            LastReceivedCdrTime =""; 
            LastReceivedTrfTime = ""; 
            SiteName = "";
            Status = SessionState.Unknown;
        }

        /// <summary>
        /// Takes every stored field directly. The last-received times are always reset to empty,
        /// since this constructor does not carry them.
        /// </summary>
        public SessionInfo(string ipAddress,
                           string login,
                           string password,
                           string ftpUsername,
                           string ftpPassword,
                           bool collectCdr,
                           bool collectTraffic,
                           bool useDefaultCredentials,
                           bool useSftp,
                           SessionState status,
                           bool reconnect,
                           string siteName)
        {
            IpAddress = ipAddress;
            Login = login;
            Password = password;
            FtpUsername = ftpUsername;
            FtpPassword = ftpPassword;
            CollectCdr = collectCdr;
            CollectTraffic = collectTraffic;
            UseDefaultCredentials = useDefaultCredentials;
            UseSftp = useSftp;
            Status = status;

            LastReceivedCdrTime="";
            LastReceivedTrfTime ="" ;
            SiteName = siteName;
            ReconnectOnStartup = reconnect;
        }

        /// <summary>
        /// Every string field of sessionData must be non-null, because Clone is called on each one.
        /// Status starts as Unknown because SessionData holds no live state.
        /// </summary>
        public SessionInfo(SessionData sessionData)
        {
            IpAddress = (string) sessionData.IpAddress.Clone();
            Login = (string) sessionData.Login.Clone();
            Password = (string) sessionData.Password.Clone();
            FtpUsername = (string) sessionData.FtpLogin.Clone();
            FtpPassword = (string) sessionData.FtpPassword.Clone();
            // Each line tests one bit of the mask. With both Cdr and Trf set, both flags become
            // true; with only Trf set, CollectCdr is false and CollectTraffic is true.
            CollectCdr = ((ushort) DataType.Cdr & sessionData.DataType) == (ushort) DataType.Cdr;
            CollectTraffic = ((ushort) DataType.Trf & sessionData.DataType) == (ushort) DataType.Trf;

            // This value is not stored in SessionData. It is true when the FTP login equals either
            // default user name, and the comparison is case-sensitive.
            UseDefaultCredentials = sessionData.FtpLogin.Equals(DbaConstants.DefaultFtpUserName) ||
                                    sessionData.FtpLogin.Equals(DbaConstants.DefaultSftpUserName);

            UseSftp = sessionData.IsSftp;

            LastReceivedCdrTime = ""; 
            LastReceivedTrfTime = "";     
            SiteName = (string)sessionData.SiteName.Clone();
            Status = SessionState.Unknown;
            ReconnectOnStartup = sessionData.Reconnect;
        }

        public string IpAddress
        {
            get; 
            set;
        }

        public string LastReceivedCdrTime
        {
            get; 
            set;
        }

        public string LastReceivedTrfTime
        {
            get; 
            set;
        }

        public string Login
        {
            get;
            set;
        }

        public string Password
        {
            get; 
            set;
        }

        public string FtpUsername
        {
            get;
            set;
        }

        public string FtpPassword
        {
            get;
            set;
        }

        public bool CollectCdr
        {
            get;
            set;
        }

        public bool CollectTraffic
        {
            get;
            set;
        }

        public bool UseDefaultCredentials
        {
            get;
            set;
        }

        public bool UseSftp
        {
            get;
            set;
        }

        public bool ReconnectOnStartup
        {
            get;
            set;
        }

        public string SiteName
        {
            get;
            set;
        }

        /// <summary>
        /// Display text for the data types: both flags give 'CDR &amp; Traffic', only traffic gives
        /// 'Traffic', and neither gives an empty string.
        /// </summary>
        public string DataTypeToString
        {
            get
            {
                var sb = new StringBuilder();

                if (CollectCdr)
                {
                    sb.Append("CDR");
                }

                if (CollectTraffic)
                {
                    sb.Append(CollectCdr ? " & Traffic" : "Traffic");
                }

                return sb.ToString();
            }
        }

        public SessionState Status
        {
            get;
            set;
        }

        /// <summary>
        /// Used in log messages. It leaves out Password, FtpPassword, Status and
        /// ReconnectOnStartup.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("IP: {0}", IpAddress);
            stringBuilder.AppendFormat("; Login: {0}", Login);
            stringBuilder.AppendFormat("; FTP login: {0}", FtpUsername);
            stringBuilder.AppendFormat("; Use default credentials: {0}", UseDefaultCredentials);
            stringBuilder.AppendFormat("; Collect CDR: {0}", CollectCdr);
            stringBuilder.AppendFormat("; Collect traffic: {0}", CollectTraffic);
            stringBuilder.AppendFormat("; Use SFTP: {0}", UseSftp);
            stringBuilder.AppendFormat("; Last Received CDR Time: {0}", LastReceivedCdrTime);
            stringBuilder.AppendFormat("; Last Received TRF Time: {0}", LastReceivedTrfTime);
            stringBuilder.AppendFormat("; Site Name: {0}", SiteName);

            return stringBuilder.ToString();
        }

        public SessionData ToSessionData()
        {
            // Each flag maps to its DataType bit or to DataType.None, and the two are ORed. So
            // both flags set give the combined mask, which the SessionData constructor reads back
            // as both true.
            ushort cdr = (ushort) (CollectCdr ? DataType.Cdr : DataType.None);
            ushort traffic = (ushort) (CollectTraffic ? DataType.Trf : DataType.None);
            var dataType = (ushort) (cdr | traffic);

            // The argument order differs from this class's own constructor: here UseSftp comes
            // before the data type mask.
            var sessionData = new SessionData(
                IpAddress,
                Login,
                Password,
                FtpUsername,
                FtpPassword,
                UseSftp,
                dataType,
                ReconnectOnStartup,
                SiteName);

            return sessionData;
        }
    }
}
