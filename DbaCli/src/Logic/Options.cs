/*
 * Holds the settings parsed from the command line, or, when parsing failed, only an error flag and
 * the message text. The parser fills it one field at a time from classified arguments, and the
 * entry point packs it into a session request for the service. ToString writes the FTP type and
 * data type back in the same tokens the command line accepts.
 */
using System.Text;

namespace DbaCli.Logic
{
    internal class Options
    {
        public enum Command
        {
            Start,
            Stop
        }

        /// <summary>
        /// Values are cast to ushort and passed on with the session, so the numbers matter, not
        /// just the names.
        /// </summary>
        public enum InfoType : ushort
        {
            None = 0x0,
            Traffic = 0x1,
            CDR = 0x2,
            All = 0x7
        }

        public enum Secure
        {
            FTP,
            SFTP
        }

        /// <summary>
        /// Defaults apply when an optional argument is absent: all data types, plain FTP and
        /// reconnect on startup. Action is not set here, so it starts as Start.
        /// </summary>
        public Options()
        {
            Error = false;
            Type = InfoType.All;
            FtpType = Secure.FTP;
            ReconnectOnStartup = true;
        }
        public bool Error { get; set; }

        public string ErrorText { get; set; }
        public Command Action { get; set; }

        public string CallServerIp { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public Secure FtpType { get; set; }

        public string FtpLogin { get; set; }

        public string FtpPassword { get; set; }

        public InfoType Type { get; set; }

        public bool ReconnectOnStartup { get; set; }

        public override string ToString()
        {
            var result = new StringBuilder();

            result.AppendFormat("[ CallServerIp={0}; ", CallServerIp);
            result.AppendFormat("Login={0}; ", Login);
            result.AppendFormat("Password={0}; ", Password);

            result.AppendFormat("FtpLogin={0}; ", FtpLogin);
            result.AppendFormat("FtpPassword={0}; ", FtpPassword);
            result.AppendFormat("FtpType={0}; ", FtpType == Secure.SFTP ? Utils.Secure : Utils.Simple);

            // Only CDR and Traffic have their own tokens; any other value, All included, prints as
            // ALL.
            var type = Type == InfoType.CDR ? Utils.Cdr : Type == InfoType.Traffic ? Utils.Trf : Utils.All;
            result.AppendFormat("Type={0}; ", type);

            result.AppendFormat("ReconnectOnStartup={0}]", ReconnectOnStartup);

            return result.ToString();
        }
    }
}
