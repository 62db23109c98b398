/*
 * One command-line argument after classification: which option it is and its text. Arguments that
 * fail classification get Name Error, and the validators check Name, not the Error flag.
 */
namespace DbaCli.Logic
{
    internal class Parameter
    {
        public enum OptionName
        {
            Start,
            Stop,
            Login,
            Password,
            Ip,
            FtpLogin,
            FtpPassword,
            SFTP,
            CollectType,
            Error,
            ReconnectOnStartup
        }
        public Parameter()
        {
            Error = false;
            Value = "";
        }

        public bool Error { get; set; }

        public OptionName Name { get; set; }

        public string Value { get; set; }
    }
}
