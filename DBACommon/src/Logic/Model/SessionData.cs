using System;
using System.Text;

namespace DBACommon.Logic.Model
{
    /// <summary>
    /// Session data item.
    /// </summary>
    [Serializable]
    public class SessionData : IComparable<SessionData>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SessionData(string ipAddress,
            string login,
            string password,
            string ftpLogin,
            string ftpPassword,
            bool isSftp,
            ushort dataType,
            bool reconnect,
            string siteName)
        {
            // The argument order differs from the property order. Callers pass the IP address
            // first and the site name last.
            FtpLogin = ftpLogin;
            FtpPassword = ftpPassword;
            IsSftp = isSftp;
            Password = password;
            Login = login;
            DataType = dataType;
            IpAddress = ipAddress;
            Reconnect = reconnect;
            SiteName = siteName;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public SessionData(SessionData sessionData)
        {
            // A null IpAddress, Login, Password, FtpLogin or FtpPassword in the source throws
            // NullReferenceException here. SiteName is copied without Clone, so a null site name
            // is allowed.
            IpAddress = sessionData.IpAddress.Clone() as string;
            Login = sessionData.Login.Clone() as string;
            Password = sessionData.Password.Clone() as string;
            FtpLogin = sessionData.FtpLogin.Clone() as string;
            FtpPassword = sessionData.FtpPassword.Clone() as string;
            DataType = sessionData.DataType;
            IsSftp = sessionData.IsSftp;
            Reconnect = sessionData.Reconnect;
            SiteName = sessionData.SiteName;
        }

        /// <summary>
        /// Gets/sets ftp login.
        /// </summary>
        public string FtpLogin { get; set; }

        /// <summary>
        /// Gets/sets ftp password.
        /// </summary>
        public string FtpPassword { get; set; }

        /// <summary>
        /// Gets/sets is sftp.
        /// </summary>
        public bool IsSftp { get; set; }

        /// <summary>
        /// Gets/sets reconnect.
        /// </summary>
        public bool Reconnect { get; set; }

        /// <summary>
        /// Gets/sets OS admin password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets/sets OS admin login.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Gets/sets data type.
        /// </summary>
        public ushort DataType { get; set; }

        /// <summary>
        /// Gets/sets IP address.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets/sets site name.
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// Builds a string representation of the configuration element.
        /// </summary>
        /// <returns>The resulting string.</returns>
        public override string ToString()
        {
            // The output includes both passwords in plain text, so anything that logs this string
            // records them.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[ IpAddress={0}; ", IpAddress);
            sb.AppendFormat("FtpLogin={0}; ", FtpLogin);
            sb.AppendFormat("FtpPassword={0}; ", FtpPassword);
            sb.AppendFormat("Sftp={0}; ", IsSftp);
            sb.AppendFormat("Password={0}; ", Password);
            sb.AppendFormat("Login={0}; ", Login);
            sb.AppendFormat("DataType={0}; ", DataType);
            sb.AppendFormat("Reconnect={0}; ", Reconnect);
            sb.AppendFormat("SiteName={0} ];", SiteName);

            return sb.ToString();
        }

        /// <summary>
        /// Compare session by ip addresses.
        /// </summary>
        /// <remarks>Only for sorting</remarks>
        public int CompareTo(SessionData other)
        {
            return string.CompareOrdinal(IpAddress, other.IpAddress);
        }
    }
}
